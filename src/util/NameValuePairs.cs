/*
 * Parses a delimited string such as "a=1,b=2" into a StringDictionary, lets entries be read, set
 * and merged, and writes them back joined by the same delimiter.
 */
using System;
using System.Collections.Specialized;
using System.Text;

namespace lib.util
{
	/// <summary>
	/// Summary description for NameValuePairs.
	/// </summary>
	public class NameValuePairs
	{
		public NameValuePairs():this(null){}
		public NameValuePairs(string a_str):this(a_str,','){}
		
		char token=',';
		StringDictionary values = new StringDictionary();
		public NameValuePairs(string a_str,char a_token){
			token = a_token;
			initValues(a_str);
		}

		public void initValues(string a_str){
			initValues(a_str,token);
		}

		/// <summary>
		/// Clears all previous entries first. A piece with no '=' or with more than one, such as
		/// "a=b=c", is dropped silently, and a repeated name keeps its last value.
		/// </summary>
		public void initValues(string a_str,char a_token){
			values.Clear();
			if(!Library.isEmpty(a_str)){
				foreach (string t in a_str.Split(a_token)){
					string[] sp=t.Split('=');
					if(sp.Length==2){
						values[sp[0]] = sp[1];
					}
				}
			}
		}

		public string this[string a_key] {
			get { return values[a_key];}
			set { values[a_key] = value; }
		}

		public void mergeValues(NameValuePairs a_new_pairs){
			foreach(string n in a_new_pairs.values.Keys){
				this[n] = a_new_pairs[n];
			}
		}

		public override string ToString(){
			StringBuilder buf = new StringBuilder();
			int count=0;
			// StringDictionary stores keys in lower case, so "Key=V" is written back as "key=V".
			foreach(string n in this.values.Keys){
				if(count>0)buf.Append(this.token);
				buf.Append(n).Append("=").Append(this[n]);
				count++;
			}
			return buf.ToString();
		}
	}
}
