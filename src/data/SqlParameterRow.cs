/*
 * Texts that replace the named placeholders of the server's SQL, such as "lookup_cond".
 */
using System;
using System.Collections;

namespace lib.data
{
    [Serializable]
    public class SqlParameterRow
    {
        public IDictionary sqlReplaceParameters = new Hashtable();

        public void addSqlReplaceParameter(string a_name, string a_value)
        {
            sqlReplaceParameters[a_name] = a_value;
        }
    }
}
