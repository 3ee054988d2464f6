/*
 * Named parameter values of a keyed query.
 */
using System;
using System.Collections;

namespace lib.data
{
    [Serializable]
    public class ParameterRow
    {
        public IDictionary values = new Hashtable();
    }
}
