/*
 * Contract for checking a DataTable, with separate checks for changes and deletions.
 */
using System.Data;

namespace lib.data
{
  public interface IDataTableValidator
  {
    void checkTable(DataTable a_table);
    void checkTableDelete(DataTable a_table);
  }
}
