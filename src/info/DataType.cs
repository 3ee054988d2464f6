/*
 * Names four value kinds; member order fixes their integer values, so keep it.
 */
namespace lib.info
{
/*
  Used to store the data type.
*/

  public enum DataType
  {
    String,    // 0
    Number,    // 1
    DateTime,  // 2
    Boolean    // 3
  }
}//namespace
