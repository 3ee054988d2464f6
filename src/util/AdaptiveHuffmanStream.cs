/*
 * Adaptive Huffman (FGK) coding as a stream: written bytes go out coded to the wrapped stream, and
 * reading decodes the wrapped stream. Coder and decoder grow the same tree as bytes pass. A byte not
 * seen before goes as the code of the NYT node followed by its 8 bits; closing a writing stream sends
 * the EndOfStream code and pads the last byte with zero bits. The wrapped stream stays open.
 */
using System;
using System.IO;

namespace lib.util
{
    /// <summary>
    /// Bytes are coded one at a time against a tree that coder and decoder both change in the same
    /// way. Every node has a number, and nodes[number] points back to it. Numbers run down from 514
    /// at the root, so a higher number means the same or a greater weight, which update keeps true
    /// by swapping. The writer emits a byte's code and then calls update. The reader follows bits
    /// from the root to a leaf, yields that byte and then calls update in the same order, so both
    /// trees stay equal after every byte. bitBuffer and bitCount hold the partial byte, which is
    /// outgoing when writing and incoming when reading.
    /// </summary>
    public class AdaptiveHuffmanStream : Stream
    {
        /// <summary>
        /// type says whether the node is internal, a byte leaf, the NYT leaf or the end-of-stream
        /// leaf. symbol is used only by byte leaves.
        /// </summary>
        private class Node
        {
            public AdaptiveHuffmanTreeNodeType type;
            public int symbol;
            public long weight;
            public int number;
            public Node parent;
            public Node left;
            public Node right;
        }

        /// <summary>
        /// 256 byte leaves, the end-of-stream leaf and the NYT leaf give 258 leaves. A full binary
        /// tree with 258 leaves has 2 × 258 − 1 = 515 nodes, numbered 0 to 514.
        /// </summary>
        private const int MAX_NODES = 2 * 257 + 1;

        private Stream baseStream;
        private StreamDirection direction;
        private Node[] nodes = new Node[MAX_NODES];
        /// <summary>
        /// Indexed by byte value; null until that byte has been seen once.
        /// </summary>
        private Node[] leaves = new Node[256];
        private Node root;
        private Node nyt;
        private Node endOfStream;
        /// <summary>
        /// Scratch space for writeCode. It holds the bits from leaf to root, and no code can be
        /// longer than the node count.
        /// </summary>
        private bool[] path = new bool[MAX_NODES];
        /// <summary>
        /// When writing, holds the bits not yet sent, fewer than 8. When reading, holds the current
        /// byte, of which bitCount bits are still unread.
        /// </summary>
        private int bitBuffer;
        private int bitCount;
        /// <summary>
        /// When writing, set once the end-of-stream code is out, so Close writes it once. When
        /// reading, set once that code is decoded, after which Read returns 0.
        /// </summary>
        private bool ended;

        public AdaptiveHuffmanStream(Stream a_stream, StreamDirection a_direction)
        {
            baseStream = a_stream;
            direction = a_direction;
            // The start tree is the root (514, weight 1) with NYT (512, weight 0) on the left and
            // end of stream (513, weight 1) on the right.
            root = newNode(AdaptiveHuffmanTreeNodeType.Internal, MAX_NODES - 1, null);
            // the end of stream leaf keeps weight 1, so that only the NYT leaf weighs 0
            endOfStream = newNode(AdaptiveHuffmanTreeNodeType.EndOfStream, MAX_NODES - 2, root);
            endOfStream.weight = 1;
            root.weight = 1;
            nyt = newNode(AdaptiveHuffmanTreeNodeType.NYT, MAX_NODES - 3, root);
            root.left = nyt;
            root.right = endOfStream;
        }

        private Node newNode(AdaptiveHuffmanTreeNodeType a_type, int a_number, Node a_parent)
        {
            Node l_node = new Node();
            l_node.type = a_type;
            l_node.number = a_number;
            l_node.parent = a_parent;
            nodes[a_number] = l_node;
            return l_node;
        }

        /// <summary>
        /// Exchanges the two subtrees' places under their parents and their numbers, then rewrites
        /// both nodes entries so that nodes[i].number == i still holds. Children stay attached to
        /// the nodes they belonged to.
        /// </summary>
        private void swap(Node a_node1, Node a_node2)
        {
            Node l_parent1 = a_node1.parent;
            Node l_parent2 = a_node2.parent;
            bool l_left1 = l_parent1.left == a_node1;
            bool l_left2 = l_parent2.left == a_node2;
            if (l_left1) l_parent1.left = a_node2; else l_parent1.right = a_node2;
            if (l_left2) l_parent2.left = a_node1; else l_parent2.right = a_node1;
            a_node1.parent = l_parent2;
            a_node2.parent = l_parent1;
            int l_number = a_node1.number;
            a_node1.number = a_node2.number;
            a_node2.number = l_number;
            nodes[a_node1.number] = a_node1;
            nodes[a_node2.number] = a_node2;
        }

        /// <summary>
        /// The new leaf gets the old NYT number − 1 and the new NYT gets number − 2, so numbers
        /// stay contiguous from 514 down and the scan below never meets null. The loop then walks
        /// from the leaf to the root. For each node it finds the highest-numbered node of equal
        /// weight, swaps with it unless that is the node itself or its parent, and then adds 1. For
        /// example, a second 'A' finds end of stream at 513 with weight 1 and swaps, so 'A' sits at
        /// root.right with the code "1", and the root goes from 2 to 3.
        /// </summary>
        private void update(int a_symbol)
        {
            Node l_node = leaves[a_symbol];
            if (l_node == null)
            {
                // the NYT leaf gives birth to a new NYT leaf and the new symbol's leaf
                Node l_old = nyt;
                l_old.type = AdaptiveHuffmanTreeNodeType.Internal;
                l_node = newNode(AdaptiveHuffmanTreeNodeType.Value, l_old.number - 1, l_old);
                l_node.symbol = a_symbol;
                nyt = newNode(AdaptiveHuffmanTreeNodeType.NYT, l_old.number - 2, l_old);
                l_old.left = nyt;
                l_old.right = l_node;
                leaves[a_symbol] = l_node;
            }
            while (l_node != null)
            {
                Node l_leader = l_node;
                // The bound MAX_NODES − 1 keeps the root out of the scan, so the root is never
                // swapped.
                for (int l_i = l_node.number + 1; l_i < MAX_NODES - 1 && nodes[l_i].weight == l_node.weight; l_i++)
                {
                    l_leader = nodes[l_i];
                }
                if (l_leader != l_node && l_leader != l_node.parent)
                {
                    swap(l_node, l_leader);
                }
                l_node.weight++;
                l_node = l_node.parent;
            }
        }

        /// <summary>
        /// Collects one bit per level going up, where a right child is 1, then writes them in
        /// reverse, so the bit nearest the root goes first as the reader needs.
        /// </summary>
        private void writeCode(Node a_node)
        {
            int l_depth = 0;
            for (Node l_n = a_node; l_n.parent != null; l_n = l_n.parent)
            {
                path[l_depth++] = l_n.parent.right == l_n;
            }
            while (l_depth > 0)
            {
                writeBit(path[--l_depth]);
            }
        }

        /// <summary>
        /// Packs bits from the most significant end and writes a byte as soon as 8 are collected.
        /// </summary>
        private void writeBit(bool a_bit)
        {
            bitBuffer = (bitBuffer << 1) | (a_bit ? 1 : 0);
            if (++bitCount == 8)
            {
                baseStream.WriteByte((byte)bitBuffer);
                bitBuffer = 0;
                bitCount = 0;
            }
        }

        /// <summary>
        /// Takes bits from the most significant end, matching writeBit. Returns -1 when the wrapped
        /// stream is exhausted before a new byte.
        /// </summary>
        private int readBit()
        {
            if (bitCount == 0)
            {
                bitBuffer = baseStream.ReadByte();
                if (bitBuffer < 0)
                {
                    return -1;
                }
                bitCount = 8;
            }
            bitCount--;
            return (bitBuffer >> bitCount) & 1;
        }

        /// <summary>
        /// Each byte's code is written from the tree as it stands before that byte, and only then
        /// is the tree updated. The reader must decode with the same, not yet updated tree.
        /// </summary>
        public override void Write(byte[] a_buffer, int a_offset, int a_count)
        {
            if (direction != StreamDirection.Write)
            {
                throw new NotSupportedException("stream is opened for reading");
            }
            for (int l_i = a_offset; l_i < a_offset + a_count; l_i++)
            {
                int l_symbol = a_buffer[l_i];
                Node l_leaf = leaves[l_symbol];
                if (l_leaf == null)
                {
                    // A byte not seen before goes as the NYT code followed by its 8 bits, most
                    // significant first. As the very first byte, 0x41 is "0" followed by 01000001.
                    writeCode(nyt);
                    for (int l_b = 7; l_b >= 0; l_b--)
                    {
                        writeBit(((l_symbol >> l_b) & 1) == 1);
                    }
                }
                else
                {
                    writeCode(l_leaf);
                }
                update(l_symbol);
            }
        }

        /// <summary>
        /// Decodes until a_count bytes are read or the end-of-stream code arrives. A call can
        /// therefore return fewer bytes, or 0 on every call after the end.
        /// </summary>
        public override int Read(byte[] a_buffer, int a_offset, int a_count)
        {
            if (direction != StreamDirection.Read)
            {
                throw new NotSupportedException("stream is opened for writing");
            }
            int l_read = 0;
            while (l_read < a_count && !ended)
            {
                Node l_node = root;
                while (l_node.type == AdaptiveHuffmanTreeNodeType.Internal)
                {
                    int l_bit = readBit();
                    if (l_bit < 0)
                    {
                        throw new EndOfStreamException("compressed data ends without its end of stream code");
                    }
                    // 1 goes right and 0 goes left, as writeCode set them.
                    l_node = l_bit == 1 ? l_node.right : l_node.left;
                }
                if (l_node.type == AdaptiveHuffmanTreeNodeType.EndOfStream)
                {
                    ended = true;
                    // The end-of-stream leaf is never updated, so its weight stays 1.
                    break;
                }
                int l_symbol = l_node.symbol;
                // An NYT code is followed by the byte's literal 8 bits. Reading them here lets
                // update add that leaf exactly as the writer did.
                if (l_node.type == AdaptiveHuffmanTreeNodeType.NYT)
                {
                    l_symbol = 0;
                    for (int l_b = 0; l_b < 8; l_b++)
                    {
                        int l_bit = readBit();
                        if (l_bit < 0)
                        {
                            throw new EndOfStreamException("compressed data ends inside a byte");
                        }
                        l_symbol = (l_symbol << 1) | l_bit;
                    }
                }
                a_buffer[a_offset + l_read++] = (byte)l_symbol;
                update(l_symbol);
            }
            return l_read;
        }

        /// <summary>
        /// Writes the end-of-stream code only once, even if Close is called again. It then fills
        /// the last byte with zero bits, which the reader never reaches because it stops at that
        /// code. The wrapped stream is flushed but left open.
        /// </summary>
        public override void Close()
        {
            if (direction == StreamDirection.Write && !ended)
            {
                ended = true;
                writeCode(endOfStream);
                while (bitCount > 0)
                {
                    writeBit(false);
                }
                baseStream.Flush();
            }
            base.Close();
        }

        public override bool CanRead { get { return direction == StreamDirection.Read; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return direction == StreamDirection.Write; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }
        /// <summary>
        /// Does nothing, so up to 7 pending bits stay in bitBuffer until Close pads and writes
        /// them.
        /// </summary>
        public override void Flush() { }
        public override long Seek(long a_offset, SeekOrigin a_origin) { throw new NotSupportedException(); }
        public override void SetLength(long a_value) { throw new NotSupportedException(); }
    }
}
