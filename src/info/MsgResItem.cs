/*
 * Serializable record of one resource key and its value in one language, filled by the
 * constructor.
 */
using System;

namespace lib.info
{
	[Serializable]
	public class MsgResItem
	{
		public String language;
		public String resKey;
		public String resValue;

		public MsgResItem(
			String a_lang,
			String a_resKey,
			String a_resValue
			)
		{
			this.language = a_lang;
			this.resKey = a_resKey;
			this.resValue = a_resValue;
		}
	}
}
