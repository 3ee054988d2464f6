/*
 * The changed tables that IDBEngine.executeTransaction saves, each under the SQL key it is saved
 * through.
 */
using System;
using System.Collections;
using System.Data;

namespace lib.data
{
    [Serializable]
    public class Transaction
    {
        public IDictionary tables = new Hashtable();

        public void addTable(string a_sql_key, DataTable a_table)
        {
            tables[a_sql_key] = a_table;
        }
    }
}
