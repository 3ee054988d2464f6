/*
 * Holds one name in three languages, filled from XML through Library.readObjectFromXml; getName
 * parses the XML, maps the fields to the keys "eng", "big5" and "gb", and returns the match or the
 * default.
 */
using System.Collections;
using lib;

namespace lib.util
{
	/// <summary>
	/// Summary description for Names.
	/// </summary>
	public class Names
	{
		public string  eng;
		public string	big5;
		public string gb;

		public Names(){}
		public Names(string a_xml){
			Names obj = (Names)Library.readObjectFromXml(a_xml,typeof(Names),this);
			this.eng = obj.eng;
			this.big5 = obj.big5;
			this.gb = obj.gb;
		}

		public IDictionary toDictionary(){
			IDictionary obj = new Hashtable();
			obj["eng"]=this.eng;
			obj["big5"]=this.big5;
			obj["gb"]=this.gb;
			return obj;
		}

		public string toXml(){
			return Library.toXml(this);
		}

		public static string getName(string a_xml,string a_lang,string a_default_name){
			Names name = new Names(a_xml);
			IDictionary dict = name.toDictionary();
			if(Library.isEmpty(a_lang))return a_default_name;
			// Any key other than those three finds no entry, so it also yields the default.
			string n = (string) dict[a_lang];
			if(!Library.isEmpty(n)) return n;
			return a_default_name;
		}
	}
}
