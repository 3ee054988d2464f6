/*
 * Marks whether a stream is used for reading or for writing.
 */
namespace lib.util
{
  public enum StreamDirection
  {
    Read,
    Write
  }
}
