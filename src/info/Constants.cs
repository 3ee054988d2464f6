/*
 * Compile-time constants shared across the library: date, time and number format strings,
 * resource-key prefixes, streaming header lengths, system column names, broadcast tokens and a
 * function-key mapping. Because they are const, their values are copied into calling assemblies
 * when those assemblies compile.
 */
using System;
using System.Windows.Forms;

using lib.util;

namespace lib.info
{
	/// <summary>
	/// Summary description for Constants.
	/// </summary>
	public class Constants
	{
		public const String FormatDate = "yyyy-MM-dd";
		public const String FormatDateTime = "yyyy-MM-dd HH:mm:ss";
		public const String FormatTime = "HH:mm:ss";

		/// <summary>
		/// G29 gives up to 29 significant digits, and for a decimal it also drops trailing zeros,
		/// so 1.50m prints as 1.5.
		/// </summary>
		public const String FormatNumber = "G29";

		// resources
		public const String ResField = "Field.";
		public const String ResFunc = "Func.";
		public const String ResMenu = "Menu.";
		public const String ResSysLookup = "Lookup.";

		// pinned control
		public const int ResizeWidth = 5;

		// streaming
		public const Int32 StreamingSourceDefaultStringMessageHeaderLength = 10;
		public const Int32 StreamingSourceDefaultBinaryMessageHeaderLength = 4;
		public const Byte StreamingSourceKeepAlive = 0;

		// table field
		public const String SysFieldUpdateUser = "sys_user";
		public const String SysFieldUpdateTime = "sys_updtime";

		// boardcast
		public const String ToAllSites = "***ALL_SITES***";
		public const String AllBroadcastMessages = "***ALL_MSG***";

		// standard function keys mapping
		public const Keys KeyLookup = Keys.F1;
		public const String Encrypted_NoPassword = "NO_PWD";
	}
}
