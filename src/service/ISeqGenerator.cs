/*
 * Returns the next decimal key for the named sequence.
 */
namespace lib.service
{
  public interface ISeqGenerator
  {
    decimal getNextKey(string a_key);
  }
}
