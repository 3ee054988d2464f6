/*
 * Fills the named fields of a text template from a dictionary.
 */
using System;
using System.Collections;
using System.Text;

namespace lib.convert
{
    public class TemplateConvertor
    {
        /// <summary>
        /// replaces each a_open + name + a_close in a_text by a_values[name]; a field whose name
        /// has no value stays as it is
        /// </summary>
        public static string convertTemplate(string a_open, string a_close, string a_text, IDictionary a_values)
        {
            StringBuilder l_result = new StringBuilder();
            int l_pos = 0;
            while (l_pos < a_text.Length)
            {
                int l_start = a_text.IndexOf(a_open, l_pos, StringComparison.Ordinal);
                int l_end = l_start < 0 ? -1 : a_text.IndexOf(a_close, l_start + a_open.Length, StringComparison.Ordinal);
                if (l_end < 0)
                {
                    break;
                }
                string l_name = a_text.Substring(l_start + a_open.Length, l_end - l_start - a_open.Length);
                object l_value = a_values == null ? null : a_values[l_name];
                l_result.Append(a_text, l_pos, l_start - l_pos);
                l_result.Append(l_value == null ? a_text.Substring(l_start, l_end + a_close.Length - l_start) : l_value.ToString());
                l_pos = l_end + a_close.Length;
            }
            l_result.Append(a_text, l_pos, a_text.Length - l_pos);
            return l_result.ToString();
        }
    }
}
