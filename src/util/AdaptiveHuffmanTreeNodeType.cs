/*
 * Node kinds of an adaptive Huffman tree, visible only inside this assembly.
 */
namespace lib.util
{
  internal enum AdaptiveHuffmanTreeNodeType
  {
    NYT = 0,
    EndOfStream = 1,
    Value = 2,
    Internal = 3
  }
}
