/*
 * Chooses whether streamed messages are formatted as strings or as binary.
 */
namespace lib.streaming
{
  /// <summary>
  /// Summary description for MessageFormatMethod.
  /// </summary>
  public enum MessageFormatMethod
  {
    String,
    Binary
  }
}
