/*
 * Static helpers used across the program: queued console and log output, conversions between byte
 * arrays, numbers and strings, checking, copying and stamping DataRow and DataTable contents,
 * walking WinForms control trees, file and XML input and output, and localized message lookup.
 * Every display, log and error helper ends in console_Write or console_WriteLine, which queue
 * formatted text on the shared consoleWriter rather than calling Console directly, so
 * closeConsoleWriter belongs after the last output. Object round trips run in mirrored order:
 * serializeToByteArray formats, then compresses, then encrypts, and deserializeFromByteArray
 * decrypts, decompresses, then reads. Message text is cached per language in AppInfo.msgCache and
 * filled on first use from the class registered with setMsgClassName; msg, getLocalizedString and
 * getLocalizedExceptionMessage all read through that cache.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.IO;
using lib.convert;
using System.Text;
using System.Windows.Forms;
using lib.info;
using lib.data;
using System.Threading;
using System.Text.RegularExpressions;
using System.Net;
using System.Reflection;
using lib.exception;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace lib.util
{
    /// <summary>
    /// Holds only static members; an instance carries no state of its own.
    /// </summary>
    public class Library 
	{

        public Library()
		{
		}

        /// <summary>
        /// One shared queue for all console output from this class, created once with a size
        /// argument of 1 and disposed in this class only by closeConsoleWriter.
        /// </summary>
        private static SequenceThreadPool consoleWriter = new SequenceThreadPool(1);
        /// <summary>
        /// Delegates wrapping Console.Write and Console.WriteLine are built on first use and then
        /// reused for every queued item.
        /// </summary>
        private static WaitCallback funcConsoleWrite = null;
        private static WaitCallback funcConsoleWriteLine = null;

        /// <summary>
        /// Flushes Console.Out and then disposes consoleWriter. Every console helper below queues
        /// onto the object disposed here, so call this only once no further output is expected.
        /// </summary>
        public static void closeConsoleWriter()
        {
            Console.Out.Flush();
            consoleWriter.Dispose();
        }

        /// <summary>
        /// Queues a bare line break: the WaitCallback gets null as its state, and
        /// Console.WriteLine(object) prints null as an empty line.
        /// </summary>
        private static void console_WriteLine()
        {
            if (funcConsoleWriteLine == null)
            {
                funcConsoleWriteLine = new WaitCallback(Console.WriteLine);
            }
            consoleWriter.QueueUserWorkItem(funcConsoleWriteLine,null);
        }

        private static void console_Write(string a_format, params object[] a_str)
        {
            if (funcConsoleWrite == null)
            {
                funcConsoleWrite = new WaitCallback(Console.Write);
            }
            // String.Format runs only when arguments are supplied, so a prebuilt string with
            // literal braces, such as a column name, is printed unchanged instead of raising a
            // FormatException.
            consoleWriter.QueueUserWorkItem(funcConsoleWrite, (a_str==null||a_str.Length==0)?a_format:string.Format(a_format, a_str));
        }

        private static void console_WriteLine(string a_format, params object[] a_str)
        {
            if (funcConsoleWriteLine == null)
            {
                funcConsoleWriteLine = new WaitCallback(Console.WriteLine);
            }
            consoleWriter.QueueUserWorkItem(funcConsoleWriteLine,(a_str==null||a_str.Length==0)?a_format:string.Format(a_format,a_str));
        }

        /// <summary>
        /// Prints a line prefixed "D:" with a timestamp to ten-thousandths of a second and a source
        /// label. A string sender is used as the label itself, null gives an empty label, and any
        /// other object gives its runtime type name.
        /// </summary>
        public static void debugOut(object a_obj, object a_msg, params object[] a_param)
        {
            string l_t = a_obj is string ? a_obj.ToString() : a_obj == null ? "" : a_obj.GetType().Name;
            // With extra arguments a_msg acts as a format string: debugOut(this, "{0} rows", 5)
            // prints "D:[time]:TypeName=5 rows".
            if (a_param == null || a_param.Length == 0)
            {
                console_WriteLine("D:[{0}]:{1}={2}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffff"), l_t, a_msg);

            }
            else
            {
                console_WriteLine("D:[{0}]:{1}={2}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffff"), l_t, string.Format(a_msg.ToString(), a_param));
            }
        }

        /// <summary>
        /// Checks one string column of a row against a regular expression. IsMatch succeeds on a
        /// match anywhere in the value, so the pattern needs ^ and $ to test the whole value.
        /// </summary>
        public static void checkRowValueByRegex(DataRow a_row, string a_field, string a_regex_format)
        {
            DataColumn l_col = a_row.Table.Columns[a_field];
            // A missing column gets a plain Exception, while a bad value below raises an
            // AppException keyed "Error.InvalidValue" that carries the column caption for display.
            if (l_col == null)
            {
                throw new Exception("Column cannot be found " + a_field);
            }
            object l_val = a_row[a_field];
            // DBNull values pass without a check and are only logged; checkRowMandatory handles
            // required columns.
            if (!Convert.DBNull.Equals(l_val))
            {
                if (l_val is string)
                {
                    if (!Regex.IsMatch((string)l_val, a_regex_format))
                    {
                        throw new AppException("Error.InvalidValue", new string[] { l_col.Caption });
                    }
                }
                else
                {
                    throw new Exception(a_field + " is not an String");
                }
            }
            else
            {
                Library.debugOut(a_field+"=null");
            }
        }

        /// <summary>
        /// Takes a comma-separated column list and trims each name, so "code, name" checks code and
        /// then name. The first value that isEmpty treats as blank, including whitespace-only text,
        /// stops the loop with an AppException naming that column's caption.
        /// </summary>
        public static void checkRowMandatory(DataRow a_row, string a_col_names)
        {
            string[] l_cols = a_col_names.Split(new char[] { ',' });
            DataTable l_table = a_row.Table;
            foreach (string l_col in l_cols)
            {
                string l_colname = l_col.Trim();
                DataColumn l_datacol = l_table.Columns[l_colname];
                if (l_datacol == null)
                {
                    throw new Exception("Column Cannot Be Found : " + l_table.TableName + "." + l_colname);
                }
                if (isEmpty(a_row[l_colname]))
                {
                    throw new AppException("Error.NullValue", new string[] { l_datacol.Caption });
                }
            }
        }

        /// <summary>
        /// Reads packed BCD, two decimal digits per byte, with the last byte as the lowest pair.
        /// Example: {0x12, 0x34} gives 34 * 1 + 12 * 100 = 1234.
        /// </summary>
        public static decimal convertByteArrayToDecimalUsingBCD(byte[] a_value)
        {
            decimal l_sum = 0;
            decimal l_mul = 1;
            int l_i;
            for (l_i = a_value.Length; l_i > 0; l_i--)
            {
                byte l_b = a_value[l_i - 1];
                decimal l_d1 = l_b >> 4;
                // Shifting left by four and casting back to byte drops the high nibble, and the
                // right shift then restores the low one: 0x34 becomes 0x40 and then 4.
                decimal l_d2 = (byte)(l_b << 4) >> 4;
                l_sum += (l_d1 * 10 + l_d2) * l_mul;
                l_mul *= 100;
            }
            return l_sum;
        }

        /// <summary>
        /// Big-endian: the last byte is least significant. Example: {0x01, 0x02} gives 2 + 1 * 256
        /// = 258.
        /// </summary>
        public static int convertByteArrayToIntUsingBigEndian(byte[] a_value)
        {
            int l_sum = 0;
            int l_mul = 1;
            for (int l_i = a_value.Length; --l_i >= 0; )
            {
                l_sum += a_value[l_i] * l_mul;
                l_mul <<= 8;
            }
            return l_sum;
        }

        public static int convertByteArrayToInt(byte[] a_value)
        {
            return convertByteArrayToInt(a_value, 0, a_value.Length);
        }

        /// <summary>
        /// Little-endian read of a_len bytes starting at a_index, first byte least significant:
        /// {0x01, 0x02} gives 1 + 2 * 256 = 513. The caller keeps a_index + a_len inside the array,
        /// otherwise indexing throws.
        /// </summary>
        public static int convertByteArrayToInt(byte[] a_value, int a_index, int a_len)
        {
            int l_sum = 0;
            int l_mul = 1;
            for (int l_i = 0; l_i < a_len; l_i++)
            {
                l_sum += a_value[a_index + l_i] * l_mul;
                l_mul <<= 8;
            }
            return l_sum;
        }

        public static uint convertByteArrayToUInt(byte[] a_value)
        {
            return convertByteArrayToUInt(a_value, 0, a_value.Length);
        }

        /// <summary>
        /// Same little-endian walk as the int overload, in unsigned arithmetic, so a top byte of
        /// 0x80 or more still gives a positive value.
        /// </summary>
        public static uint convertByteArrayToUInt(byte[] a_value, int a_index, int a_len)
        {
            uint l_sum = 0;
            uint l_mul = 1;
            for (int l_i = 0; l_i < a_len; l_i++)
            {
                l_sum += (uint)a_value[a_index + l_i] * l_mul;
                l_mul <<= 8;
            }
            return l_sum;
        }

        public static long convertByteArrayToLong(byte[] a_value)
        {
            return convertByteArrayToLong(a_value, 0, a_value.Length);
        }

        /// <summary>
        /// Little-endian like the int overload; each byte is widened to long before the multiply,
        /// so up to eight bytes fit.
        /// </summary>
        public static long convertByteArrayToLong(byte[] a_value, int a_index, int a_len)
        {
            long l_sum = 0;
            long l_mul = 1;
            for (int l_i = 0; l_i < a_len; l_i++)
            {
                l_sum += a_value[a_index + l_i] * l_mul;
                l_mul <<= 8;
            }
            return l_sum;
        }

        /// <summary>
        /// Big-endian unsigned read of the whole array, mirroring
        /// convertByteArrayToIntUsingBigEndian.
        /// </summary>
        public static uint convertByteArrayToUintUsingBigEndian(byte[] a_value)
        {
            uint l_sum = 0;
            uint l_mul = 1;
            for (int l_i = a_value.Length; --l_i >= 0; )
            {
                l_sum += (uint)a_value[l_i] * l_mul;
                l_mul <<= 8;
            }
            return l_sum;
        }

        public static string convertByteArrayToString(byte[] a_value, Encoding a_encoding)
        {
            return a_encoding.GetString(a_value);
        }

        /// <summary>
        /// ASCII decoding turns bytes above 0x7F into '?', so other text needs the Encoding
        /// overload.
        /// </summary>
        public static string convertByteArrayToString(byte[] a_value)
        {
            return Encoding.ASCII.GetString(a_value);
        }

        /// <summary>
        /// Writes a whole number little-endian into exactly a_width bytes, low byte first, leaving
        /// unused high bytes zero. Example: 300 with width 2 gives 300 % 256 = 44, then (300 - 44)
        /// / 256 = 1, so {44, 1}; with width 1 the second byte throws OverflowException. Zero or
        /// negative input leaves the array all zero.
        /// </summary>
        public static byte[] convertDecimalToByteArray(decimal a_value, int a_width)
        {
            byte[] l_data = new byte[a_width];
            decimal l_value = a_value;
            int l_i = 0;
            while (l_value > 0)
            {
                decimal l_mod = l_value % 256;
                l_value = (l_value - l_mod) / 256;
                if (l_i < a_width)
                {
                    l_data[l_i++] = (byte)l_mod;
                }
                else
                {
                    throw new OverflowException();
                }
            }
            return l_data;
        }

        /// <summary>
        /// Long version of the same little-endian layout, shifting instead of dividing: value 258
        /// with width 4 gives {2, 1, 0, 0}.
        /// </summary>
        public static byte[] convertNumberToByteArray(long a_value, int a_width)
        {
            byte[] l_data = new byte[a_width];
            long l_value = a_value;
            int l_i = 0;
            while (l_value > 0)
            {
                long l_mod = l_value % 256;
                l_value >>= 8;
                if (l_i < a_width)
                {
                    l_data[l_i++] = (byte)l_mod;
                }
                else
                {
                    throw new OverflowException();
                }
            }
            return l_data;
        }

        /// <summary>
        /// ASCII encoding turns characters outside 0-127 into '?', so non-English text needs the
        /// Encoding overload.
        /// </summary>
        public static byte[] convertStringToByteArray(string a_str)
        {
            return Encoding.ASCII.GetBytes(a_str);
        }

        public static byte[] convertStringToByteArray(string a_str, Encoding a_encoding)
        {
            return a_encoding.GetBytes(a_str);
        }

        /// <summary>
        /// Private one-argument form used inside this class; it tags each message with the source
        /// label "Library".
        /// </summary>
        private static void debugOut(object a_msg)
        {
            debugOut("Library", a_msg);
        }

        /// <summary>
        /// Select() copies the current rows into an array first, so Delete, which removes Added
        /// rows from the table outright, does not disturb the loop. Other rows remain in Deleted
        /// state until AcceptChanges.
        /// </summary>
        public static void deleteAllDataRow(DataTable a_table)
        {
            DataRow[] l_rows = a_table.Select();
            foreach (DataRow l_row in l_rows)
            {
                l_row.Delete();
            }
        }

        /// <summary>
        /// Deep copy by a binary round trip with no compression or encryption; every object in the
        /// graph must be serializable or BinaryFormatter throws.
        /// </summary>
        public static object cloneObject(object a_obj)
        {
            byte[] l_data = Library.serializeToByteArray(a_obj, false, false);
            return Library.deserializeFromByteArray(l_data, false, false);
        }

        /// <summary>
        /// Undoes serializeToByteArray in reverse order, decrypting, then decompressing, then
        /// reading the object, so both flags must match those used to produce the bytes. Null or
        /// empty input returns null before the formatter is involved.
        /// </summary>
        public static object deserializeFromByteArray(byte[] a_data_obj, bool a_compressed, bool a_encrypted)
        {
            if (a_data_obj == null || a_data_obj.Length == 0)
            {
                return null;
            }

            byte[] l_data = a_data_obj;
            if (a_encrypted)
            {
                l_data = Library.decryptBytes(l_data);
            }
            Stream l_memory_stream = new MemoryStream(l_data);
            Stream l_stream;

            if (a_compressed)
            {
                // Decompressed bytes go into a second memory stream, which is rewound to the start
                // because decompression leaves its position at the end.
                l_stream = new MemoryStream();
                Library.decompressStream(l_memory_stream, l_stream);

                // free memory
                l_memory_stream.Close();

                l_stream.Position = 0;
            }
            else
            {
                l_stream = l_memory_stream;
            }

           

            BinaryFormatter l_formatter = new BinaryFormatter();
            object l_return = l_formatter.Deserialize(l_stream);
            l_stream.Close();
            return l_return;
        }

        /// <summary>
        /// Dispatches on runtime type; anything other than a DataSet or DataTable is only logged.
        /// </summary>
        public static void displayAllColumnNames(object a_source)
        {
            if (a_source is DataSet)
            {
                displayAllColumnNames(a_source as DataSet);
            }
           else if (a_source is DataTable)
           {
               displayAllColumnNames(a_source as DataTable);
           }
           else
           {
               logMessage("Library", "source is not Dataset or DataTable");
           }
        }

        public static void displayAllColumnNames(DataSet a_dataset)
        {
            if (a_dataset != null)
            {
                foreach (DataTable l_t in a_dataset.Tables)
                {
                    displayAllColumnNames(l_t);
                }
            }
        }

        /// <summary>
        /// Prints one line per table in the form "Table name:col:Type,col:Type,"; a null table
        /// prints "Null Table" on its own line.
        /// </summary>
        public static void displayAllColumnNames(DataTable a_datatable)
        {
            if (a_datatable != null)
            {
                console_Write("Table " + a_datatable.TableName + ":");
                foreach (DataColumn l_col in a_datatable.Columns)
                {
                    console_Write(l_col.ColumnName + ":" + l_col.DataType + ",");
                }
            }
            else
            {
                console_Write("Null Table");
            }
            console_WriteLine();
        }


        /// <summary>
        /// Prints one line per constraint, listing the columns of foreign key and unique
        /// constraints; any other constraint kind shows only its type.
        /// </summary>
        public static void displayAllConstraints(DataSet a_dataset)
        {
            foreach (DataTable l_t in a_dataset.Tables)
            {
                displayAllConstraints(l_t);
            }
        }

        public static void displayAllConstraints(DataTable a_table)
        {
            console_WriteLine("Contraints For Table " + a_table.TableName);
            foreach (Constraint l_cons in a_table.Constraints)
            {
                console_Write(l_cons.GetType() + ":");
                if (l_cons is ForeignKeyConstraint)
                {
                    ForeignKeyConstraint l_fk = (ForeignKeyConstraint)l_cons;
                    foreach (DataColumn l_col in l_fk.Columns)
                    {
                        console_Write(l_col.ColumnName + ",");
                    }
                }
                else if (l_cons is UniqueConstraint)
                {
                    UniqueConstraint l_uk = (UniqueConstraint)l_cons;
                    foreach (DataColumn l_col in l_uk.Columns)
                    {
                        console_Write(l_col.ColumnName + ",");
                    }
                }
                console_WriteLine();
            }
        }

        /// <summary>
        /// Dispatches like displayAllColumnNames and also accepts an array of DataRowView; other
        /// input prints a notice instead of throwing.
        /// </summary>
        public static void displayAllValues(object a_source)
        {
            if (a_source is DataSet)
            {
                displayAllValues(a_source as DataSet);
            }
            else if (a_source is DataTable)
            {
                displayAllValues(a_source as DataTable);
            }
            else if (a_source is DataRowView[])
            {
                displayAllValues(a_source as DataRowView[]);
            }
            else
            {
                console_WriteLine("source is not Dataset or DataTable or DataRowView[]");
            }
        }

        public static void displayAllValues(DataSet a_dataset)
        {
            foreach (DataTable l_t in a_dataset.Tables)
            {
                displayAllValues(l_t);
            }
        }

        /// <summary>
        /// Select() with no arguments returns current rows only, so rows marked Deleted are not
        /// printed.
        /// </summary>
        public static void displayAllValues(DataTable a_table)
        {
            console_WriteLine("Data For Table "+a_table.TableName);
            DataRow[] l_rows = a_table.Select();
            foreach (DataRow l_row in l_rows)
            {
                displayAllValues(l_row);
            }
            
  
        }

        public static void displayAllValues(DataRowView[] a_rows)
        {
            foreach (DataRowView l_view in a_rows)
            {
                displayAllValues(l_view.Row);
            }

        }

        /// <summary>
        /// One line per row as name=value pairs; DBNull prints as an empty value.
        /// </summary>
        public static void displayAllValues(DataRow a_row)
        {
            foreach (DataColumn l_col in a_row.Table.Columns)
            {
                console_Write(l_col.ColumnName + "=" + a_row[l_col.ColumnName] + ",");
            }
            console_WriteLine();
        }

        /// <summary>
        /// Reports whether a row carries a real change. Added and Unchanged rows give false, a
        /// Modified row gives true only if some column's current value differs from its original,
        /// and any other state, such as Deleted or Detached, gives true. A row edited back to its
        /// old values is Modified yet returns false.
        /// </summary>
        public static bool isDataRowValueChanged(DataRow a_row)
        {
            if (a_row.RowState == DataRowState.Added || a_row.RowState == DataRowState.Unchanged)
            {
                return false;
            }

            if (a_row.RowState == DataRowState.Modified)
            {
                foreach (DataColumn l_col in a_row.Table.Columns)
                {
                    // Object.Equals compares the boxed values, so decimal 1 and decimal 1.00 are
                    // equal, while DBNull against a value counts as a change.
                    if (!Object.Equals(a_row[l_col], a_row[l_col, DataRowVersion.Original]))
                    {
                        return true;
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Null, DBNull and whitespace-only strings count as empty; any other value, zero and false
        /// included, does not.
        /// </summary>
        public static bool isEmpty(object a_obj)
        {
            if (a_obj == null || Object.Equals(a_obj, Convert.DBNull))
            {
                return true;
            }
            return a_obj is string && ((string)a_obj).Trim().Length == 0;
        }

		/// <summary>
		/// Walks up the Parent chain starting at the control itself and returns the first one whose
		/// type derives from a_type. IsSubclassOf excludes a_type itself, so a control of exactly
		/// that type is passed over; null comes back once the top is reached.
		/// </summary>
		public static Control findParentControl(Control a_control, Type a_type)
		{
			Control l_p = a_control;
			while (l_p != null)
			{
				if (l_p.GetType().IsSubclassOf(a_type))
				{
					return l_p;
				}
				l_p = l_p.Parent;
			}
			return null;
		}


		/// <summary>
		/// Depth-first collection of a control and all its descendants whose Tag equals a_tag, each
		/// parent before its children; a null a_tag collects every control. Tags must be strings or
		/// null for the cast to succeed.
		/// </summary>
		public static IList findControlsByTag(Control a_control, string a_tag)
		{

			// find control, save recusion by list
			IList l_list = new ArrayList();
			if (a_tag == null || a_tag == (string)a_control.Tag)
			{
				l_list.Add(a_control);
			}

			IList l_sub_list;
			foreach (Control l_c in a_control.Controls)
			{
				l_sub_list = findControlsByTag(l_c, a_tag);
				foreach (Control l_sub_c in l_sub_list)
				{
					l_list.Add(l_sub_c);
				}
			}
			return l_list;
		}

        /// <summary>
        /// Resolves a binding target to its column: a DataTable takes a plain column name, a
        /// DataSet takes "Table.Column". Each failure throws instead of returning null.
        /// </summary>
        public static DataColumn getDataColumn(object a_datasource, string a_data_member)
        {
            if (a_datasource == null || isEmpty(a_data_member))
            {
                throw new Exception("datasource = null or datamember = null");
            }

            if (a_datasource is DataTable)
            {
                DataTable l_table = (DataTable)a_datasource;
                DataColumn l_col = l_table.Columns[a_data_member];
                if (l_col == null)
                {
                    throw new Exception("invalid column name " + a_data_member);
                }
                return l_col;
            }
            else if (a_datasource is DataSet)
            {
                DataSet l_dataset = (DataSet)a_datasource;
                string[] l_member_prop = getBindingDataMemberInfo(a_data_member);
                DataTable l_table = l_dataset.Tables[l_member_prop[0]];
                if (l_table == null)
                {
                    throw new Exception("invalid column name " + a_data_member);
                }
                DataColumn l_col = l_table.Columns[l_member_prop[1]];
                if (l_col == null)
                {
                    throw new Exception("invalid column name " + a_data_member);
                }
                return l_col;
            }
            else
            {
                throw new Exception("datasource must be DataSet or DataTable");
            }
        }

		/// <summary>
		/// Requires exactly one dot: "Orders.Amount" gives {"Orders", "Amount"}, while "Amount" or
		/// "a.b.c" throws.
		/// </summary>
		public static string[] getBindingDataMemberInfo(string a_member)
		{
			string[] l_member_prop = a_member.Split(new char[] { '.' });
			if (l_member_prop.Length != 2)
			{
				throw new Exception("Invalid Data Member : " + a_member);
			}
			return l_member_prop;
		}

		/// <summary>
		/// Reads the string setColumnPrecisionScale stores under key "P"; -1 means nothing was set.
		/// A non-string value stored there fails the cast.
		/// </summary>
		public static int getColumnPrecision(DataColumn a_col)
		{
			string l_precision = (string)a_col.ExtendedProperties["P"];
			if (!Library.isEmpty(l_precision))
			{
				return Convert.ToInt32(l_precision);
			}
			return -1;
		}

		/// <summary>
		/// Same as getColumnPrecision for key "S".
		/// </summary>
		public static int getColumnScale(DataColumn a_col)
		{
			string l_scale = (string)a_col.ExtendedProperties["S"];
			if (!Library.isEmpty(l_scale))
			{
				return Convert.ToInt32(l_scale);
			}
			return -1;
		}

		/// <summary>
		/// Searches each assembly loaded in the current domain and then falls back to Type.GetType,
		/// so the name must be namespace-qualified. A blank name gives null, and any exception is
		/// logged through errHandle and also gives null.
		/// </summary>
		public static Type findType(string a_type_name)
		{
			try
			{
				Type l_t = null;
				if (!Library.isEmpty(a_type_name))
				{
					Assembly[] l_asss = Thread.GetDomain().GetAssemblies();
					for (int l_i = 0; l_i < l_asss.Length && l_t == null; l_i++)
					{
						l_t = l_asss[l_i].GetType(a_type_name);
					}
                    if (l_t == null)
                    {
                        l_t = Type.GetType(a_type_name);
                    }
				}
				return l_t;
			}
			catch (Exception e)
			{
				errHandle("Library",e);
				return null;
			}
		}

		/// <summary>
		/// Throwing wrapper over findType for callers that need the type to exist.
		/// </summary>
		public static Type getType(string a_class_name)
		{
			Type l_t = findType(a_class_name);
			if (l_t == null)
			{
				throw new Exception("class " + a_class_name + " cannot be found");
			}
			return l_t;
		}

		public static IList getAssembliesVersionInfo()
		{
			IList l_ret = new ArrayList();
			Assembly[] l_ass = Thread.GetDomain().GetAssemblies();
			foreach (Assembly l_a in l_ass)
			{
				l_ret.Add(getAssemblyVersionInfo(l_a));
			}
			return l_ret;
		}

		public static AppVersionInfo getAssemblyVersionInfo(Assembly a_ass)
		{
			AppVersionInfo l_vi = new AppVersionInfo();
			string l_fullname = a_ass.FullName;
			string[] l_info_arr = l_fullname.Split(new char[] { ',' });
			l_vi.name = l_info_arr[0];
			string l_version = l_info_arr[1].Split(new char[] { '=' })[1];
			l_vi.setVersion(l_version);
			return l_vi;
		}


		/// <summary>
		/// Logs each loaded assembly's name and version, labelled Debug when it carries
		/// DebuggableAttribute and Release otherwise.
		/// </summary>
		public static void showAssemblyInfo(object a_obj)
		{
			Assembly[] l_ass = Thread.GetDomain().GetAssemblies();
			string l_fullname;
			string[] l_info_arr;
			string l_name;
			string l_version;
            string l_buildstyle;
			foreach (Assembly l_a in l_ass)
			{
				l_fullname = l_a.FullName;
				l_info_arr = l_fullname.Split(new char[] { ',' });
				l_name = l_info_arr[0];
				l_version = l_info_arr[1].Split(new char[] { '=' })[1];
                l_buildstyle = l_a.GetCustomAttributes(typeof(System.Diagnostics.DebuggableAttribute), false).Length > 0 ? "Debug" : "Release";
                Library.logMessage(a_obj, String.Format("{0} v{1},{2}", l_name, l_version, l_buildstyle));
			}
		}

		/// <summary>
		/// Compares this process's assemblies with a server-supplied list of AppVersionInfo. A
		/// server entry applies when the client name starts with its name; major, minor and build
		/// must match exactly, while the revision may trail the server by up to ten. The first
		/// mismatch throws VersionTooOldException.
		/// </summary>
		public static void checkVersion(IList a_version_info)
		{
			IList l_client_version_info = getAssembliesVersionInfo();
			foreach (AppVersionInfo l_client_info in l_client_version_info)
			{
				foreach (AppVersionInfo l_server_info in a_version_info)
				{
					if (l_client_info.name.StartsWith(l_server_info.name))
					{
						// only check if assembly name is found in server
						debugOut("compare " + l_server_info.name + ":client = " + l_client_info + ":server = " + l_server_info);
						if (l_server_info.majorVersion != l_client_info.majorVersion)
						{
							throw new VersionTooOldException(l_client_info.name, l_server_info.getVersionNo(), l_client_info.getVersionNo());
						}
						if (l_server_info.minorVersion != l_client_info.minorVersion)
						{
							throw new VersionTooOldException(l_client_info.name, l_server_info.getVersionNo(), l_client_info.getVersionNo());
						}
						if (l_server_info.buildVersion != l_client_info.buildVersion)
						{
							throw new VersionTooOldException(l_client_info.name, l_server_info.getVersionNo(), l_client_info.getVersionNo());
						}
						// Example: server revision 25 accepts client revisions from 15 up, since
						// 25 > 15 + 10 is false, and rejects 14; a client revision above the
						// server's also passes.
						if (l_server_info.revisionVersion > l_client_info.revisionVersion + 10)
						{
							// tolerate 10 versions difference
							throw new VersionTooOldException(l_client_info.name, l_server_info.getVersionNo(), l_client_info.getVersionNo());
						}
					}
				}
			}
		}


		/// <summary>
		/// Stores precision and scale as strings under "P" and "S" in the column's extended
		/// properties, where getColumnPrecision and getColumnScale read them; a null argument
		/// leaves that entry untouched.
		/// </summary>
		public static void setColumnPrecisionScale(DataColumn a_col, object a_precision, object a_scale)
		{
			if (a_precision != null)
			{
				a_col.ExtendedProperties["P"] = a_precision.ToString();
			}
			if (a_scale != null)
			{
				a_col.ExtendedProperties["S"] = a_scale.ToString();
			}
		}


		/// <summary>
		/// Sets Enabled on each control findControlsByTag returns, the starting control included
		/// when its tag matches; a null tag reaches them all.
		/// </summary>
		public static void setControlsEnabled(Control a_control, string a_tag, bool a_enabled)
		{
			// set enabled for controls that has tag "Search" or "Edit"
			IList l_list = findControlsByTag(a_control, a_tag);
			foreach (Control l_c in l_list)
			{
				l_c.Enabled = a_enabled;
			}
		}


		/// <summary>
		/// Same tag matching as setControlsEnabled, assigning the menu instead.
		/// </summary>
		public static void setControlsContextMenu(Control a_control, string a_tag, ContextMenu a_menu)
		{
			// set context menu for controls that has the given tag
			IList l_list = findControlsByTag(a_control, a_tag);
			foreach (Control l_c in l_list)
			{
				l_c.ContextMenu = a_menu;
			}
		}

		/// <summary>
		/// Sets each comma-separated, trimmed field to DBNull; an unknown field name throws from
		/// the row indexer.
		/// </summary>
		public static void setDataRowFieldNull(DataRow a_row, string a_fields)
		{
			string[] l_fields = a_fields.Split(new char[] { ',' });
			foreach (string l_field in l_fields)
			{
				a_row[l_field.Trim()] = Convert.DBNull;
			}
		}

        /// <summary>
        /// Only decimal columns get a default of 0; other numeric types such as int keep their
        /// existing defaults.
        /// </summary>
        public static void setDataColumnsDefaultZero(DataTable a_table)
        {
            foreach (DataColumn l_col in a_table.Columns)
            {
                if (l_col.DataType.Equals(typeof(decimal)))
                {
                    l_col.DefaultValue = 0;
                }
            }
        }

        /// <summary>
        /// Overwrites every decimal column of the row with 0 whatever it held, and leaves other
        /// columns alone.
        /// </summary>
        public static void setDataRowNumericFieldZero(DataRow a_row)
        {
            foreach (DataColumn l_col in a_row.Table.Columns)
            {
                if (l_col.DataType.Equals(typeof(decimal)))
                {
                    a_row[l_col] = 0;
                }
            }
        }
		/// <summary>
		/// Fills the column with a new GUID string on Added rows whose value is empty; filled
		/// values and rows in other states are left as they are.
		/// </summary>
		public static void setGUIDColumn(DataTable a_table, string a_col)
		{
			DataRow[] l_rows = a_table.Select(null, null, DataViewRowState.Added);
			foreach (DataRow l_row in l_rows)
			{
				if (isEmpty(l_row[a_col]))
				{
					l_row[a_col] = newGuid();
				}
			}
		}

        /// <summary>
        /// Same rule as setGUIDColumn, writing one fixed value instead of a new GUID.
        /// </summary>
        public static void setNewRowColumnValues(DataTable a_table, string a_col, object a_value)
        {
            DataRow[] l_rows = a_table.Select(null, null, DataViewRowState.Added);
            foreach (DataRow l_row in l_rows)
            {
                if (isEmpty(l_row[a_col]))
                {
                    l_row[a_col] = a_value;
                }
            }
        }

        /// <summary>
        /// Stamps the update user and time columns named in Constants on added and modified rows. A
        /// table with neither column is skipped, and one with only one of them gets only that one.
        /// </summary>
        public static void setSysColumnValues(DataTable a_table, string a_user, DateTime a_time)
        {
            DataColumn l_user = a_table.Columns[Constants.SysFieldUpdateUser];
            DataColumn l_time = a_table.Columns[Constants.SysFieldUpdateTime];
            if (l_user != null || l_time != null)
            {
                DataRow[] l_rows = a_table.Select(null, null, DataViewRowState.Added | DataViewRowState.ModifiedCurrent);
                foreach (DataRow l_row in l_rows)
                {
                    if (l_time != null)
                    {
                        l_row[Constants.SysFieldUpdateTime] = a_time;
                    }
                    if (l_user != null)
                    {
                        l_row[Constants.SysFieldUpdateUser] = a_user;
                    }
                }
            }
        }

        public static void setSysColumnValues(DataSet a_dataset, string a_user, DateTime a_time)
        {
            foreach (DataTable l_tbl in a_dataset.Tables)
            {
                setSysColumnValues(l_tbl, a_user, a_time);
            }
        }

		/// <summary>
		/// The flag passed in is assigned to Visible on each matched control.
		/// </summary>
		public static void setControlsVisible(Control a_control, string a_tag, bool a_enabled)
		{
			IList l_list = findControlsByTag(a_control, a_tag);
			foreach (Control l_c in l_list)
			{
				l_c.Visible = a_enabled;
			}
		}

		/// <summary>
		/// Binary-formats the object into memory, through a compressing stream wrapped around it
		/// when asked, then encrypts the finished bytes when asked. Closing the outer stream first
		/// is what flushes compressed data into the memory stream; MemoryStream.ToArray still works
		/// after Close.
		/// </summary>
		public static byte[] serializeToByteArray(object a_obj, bool a_compressed, bool a_encrypted)
		{
			MemoryStream l_memory_stream = new MemoryStream();
			Stream l_stream = l_memory_stream;
			if (a_compressed)
			{
				l_stream = Library.compressStream(l_stream);
			}

			BinaryFormatter l_formatter = new BinaryFormatter();
			l_formatter.Serialize(l_stream, a_obj);
			l_stream.Close();
			l_memory_stream.Close();
			byte[] l_data = l_memory_stream.ToArray();
			if (a_encrypted)
			{
				l_data = Library.encryptBytes(l_data);
			}
			return l_data;
		}

		/// <summary>
		/// discard rows in a_src_table according to a_col_name (same field name)
		/// </summary>
		/// <param name="a_src_table"></param>
		/// <param name="a_dest_table"></param>
		/// <param name="a_col_name"></param>
		public static void removeDataRow(DataTable a_src_table, DataTable a_dest_table, string a_col_name)
		{
			removeDataRow(a_src_table, a_dest_table, a_col_name, a_col_name);
		}

		/// <summary>
		/// Builds a key per source row by joining its listed column values as "=value," pieces, so
		/// columns "id,type" holding 7 and A give "=7,=A,", then deletes each source row whose key
		/// also appears among destination rows. The destination table is only read. The column list
		/// is split without trimming, so names must be written without spaces after the commas.
		/// </summary>
		public static void removeDataRow(DataTable a_src_table, DataTable a_dest_table, string a_src_col_name, string a_dest_col_name)
		{
			IDictionary l_cache = new Hashtable();
			string[] l_src_cols = a_src_col_name.Split(new char[] { ',' });
			string l_id;
			foreach (DataRow l_src_row in a_src_table.Select())
			{
				l_id = "";
				foreach (string l_col in l_src_cols)
				{
					l_id = l_id + "=" + l_src_row[l_col].ToString() + ",";
				}
				// Source rows sharing a key overwrite one another here, so only the last of them
				// can be deleted.
				l_cache[l_id] = l_src_row;
			}
			string[] l_dest_cols = a_dest_col_name.Split(new char[] { ',' });
			string l_dest_id;
			DataRow l_row;
			foreach (DataRow l_dest_row in a_dest_table.Select())
			{
				l_dest_id = "";
				foreach (string l_col in l_dest_cols)
				{
					l_dest_id = l_dest_id + "=" + l_dest_row[l_col].ToString() + ",";
				}
				l_row = (DataRow)l_cache[l_dest_id];
				if (l_row != null)
				{
					l_row.Delete();
				}
			}
		}


		/// <summary>
		/// discard rows in a_src_table that are not found in a_dest_table
		/// </summary>
		/// <param name="a_src_table"></param>
		/// <param name="a_dest_table"></param>
		/// <param name="a_col_name"></param>
		public static void retainDataRow(DataTable a_src_table, DataTable a_dest_table, string a_col_name)
		{
			retainDataRow(a_src_table, a_dest_table, a_col_name, a_col_name);
		}

		/// <summary>
		/// Reverse of removeDataRow: destination keys are cached first, and a source row is deleted
		/// when its key, built the same way, is absent. Duplicate source rows are each checked,
		/// since only destination rows go into the cache.
		/// </summary>
		public static void retainDataRow(DataTable a_src_table, DataTable a_dest_table, string a_src_col_name, string a_dest_col_name)
		{
			IDictionary l_cache = new Hashtable();
			string[] l_dest_cols = a_dest_col_name.Split(new char[] { ',' });
			string l_dest_id;
			foreach (DataRow l_dest_row in a_dest_table.Select())
			{
				l_dest_id = "";
				foreach (string l_col in l_dest_cols)
				{
					l_dest_id = l_dest_id + "=" + l_dest_row[l_col].ToString() + ",";
				}
				l_cache[l_dest_id] = l_dest_row;
			}
			string[] l_src_cols = a_src_col_name.Split(new char[] { ',' });
			string l_id;
			foreach (DataRow l_src_row in a_src_table.Select())
			{
                l_id = "";
				foreach (string l_col in l_src_cols)
				{
					l_id = l_id + "=" + l_src_row[l_col].ToString() + ",";
				}
                if (!l_cache.Contains(l_id))
                {
                    l_src_row.Delete();
                }
			}
		}

        /// <summary>
        /// Blank or whitespace-only text becomes null; otherwise only trailing spaces are trimmed,
        /// so "  ab  " becomes "  ab".
        /// </summary>
        public static string toNonZeroLengthString(string a_str)
        {
            if (a_str == null || a_str.Trim().Length == 0)
            {
                return null;
            }
            else
            {
                return a_str.TrimEnd();
            }
        }

        /// <summary>
        /// Copies the current rows into a schema clone named "param" inside a DataSet named
        /// "VFPData" and returns its XML. The source table is not changed, Deleted rows are left
        /// out by Select(), and ImportRow keeps each row's values and state.
        /// </summary>
        public static string toVFPXml(DataTable a_table)
        {
            DataSet l_ds = new DataSet();
            l_ds.DataSetName = "VFPData";
            DataTable l_tbl = a_table.Clone();
            foreach (DataRow l_row in a_table.Select())
            {
                l_tbl.ImportRow(l_row);
            }
            l_tbl.TableName = "param";
            l_ds.Tables.Add(l_tbl);
            return l_ds.GetXml();
        }


        public static string getDataRowStringValues(DataRow a_row, string a_fields)
        {
            return getDataRowStringValues(a_row, a_fields, DataRowVersion.Default);
        }
        /// <summary>
        /// Joins the listed fields' values from the given row version with commas: fields "a, b"
        /// holding 1 and x give "1,x", and DBNull adds an empty string.
        /// </summary>
        public static string getDataRowStringValues(DataRow a_row, string a_fields, DataRowVersion a_version)
        {
            
            StringBuilder l_str = new StringBuilder();
            string[] l_fields = a_fields.Split(new char[]{','});

            foreach (string l_f in l_fields)
            {
                if (l_str.Length > 0)
                {
                    l_str.Append(',');
                }
                l_str.Append(a_row[l_f.Trim(), a_version].ToString());
            }
            return l_str.ToString();
        }

		public static void copyDataRow(DataRow a_src_row, IDictionary a_dest_row)
		{
			copyDataRow(a_src_row, a_dest_row, null, null, DataRowVersion.Default, false);
		}

		/// <summary>
		/// Copies row values into a dictionary keyed by column name. Include and exclude lists are
		/// comma-separated, trimmed and matched case-insensitively, and a null list applies no
		/// filter. With a_non_null_value_only set, DBNull values are skipped instead of copied.
		/// </summary>
		private static void copyDataRow(DataRow a_src_row, IDictionary a_dest_row, string a_column_list, string a_exclude_list, DataRowVersion a_version, bool a_non_null_value_only)
		{
			IDictionary l_include_col = new Hashtable();
			if (a_column_list != null)
			{
				string[] l_cols = a_column_list.Split(new char[] { ',' });
				foreach (string l_col in l_cols)
				{
					l_include_col[l_col.Trim().ToLower()] = l_col;
				}
			}
			IDictionary l_exclude_col = new Hashtable();
			if (a_exclude_list != null)
			{
				string[] l_cols = a_exclude_list.Split(new char[] { ',' });
				foreach (string l_col in l_cols)
				{
					l_exclude_col[l_col.Trim().ToLower()] = l_col;
				}
			}

			foreach (DataColumn l_src_col in a_src_row.Table.Columns)
			{
                string l_col_name = l_src_col.ColumnName.ToLower();
				if ((a_column_list == null || l_include_col.Contains(l_col_name)) && (a_exclude_list == null || !l_exclude_col.Contains(l_col_name)))
				{
                    if (!a_non_null_value_only || a_src_row[l_src_col.ColumnName, a_version] != Convert.DBNull)
                    {
                        a_dest_row[l_src_col.ColumnName] = a_src_row[l_src_col.ColumnName, a_version];
                    }
				}
			}
		}

		public static void copyDataRow(DataRow a_src_row, DataRow a_dest_row)
		{
			copyDataRow(a_src_row, a_dest_row, null, null);
		}

		public static void copyDataRow(DataRow a_src_row, DataRow a_dest_row, DataRowVersion a_version)
		{
			copyDataRow(a_src_row, a_dest_row, null, null, a_version, false);
		}

		public static void copyDataRow(DataRow a_src_row, DataRow a_dest_row, string a_column_list, string a_exclude_list)
		{
			copyDataRow(a_src_row, a_dest_row, a_column_list, a_exclude_list, DataRowVersion.Default, false);
		}

        public static void copyDataRowNonNullValue(DataRow a_src_row, DataRow a_dest_row, string a_column_list, string a_exclude_list)
        {
            copyDataRow(a_src_row, a_dest_row, a_column_list, a_exclude_list, DataRowVersion.Default, true);
        }

        /// <summary>
        /// Returns a detached row of a fresh schema clone holding the same values; it must be added
        /// to a table to belong anywhere, and edits to it do not reach the source.
        /// </summary>
        public static DataRow cloneDataRow(DataRow a_row)
        {
            DataTable l_table = a_row.Table.Clone();
            DataRow l_row = l_table.NewRow();
            Library.copyDataRow(a_row, l_row);
            return l_row;
           
        }

		/// <summary>
		/// Row-to-row copy by column name. Only columns that exist in the destination and are not
		/// read-only are written, then the include and exclude filters apply as in the dictionary
		/// overload: include "A,B" with exclude "b" copies only A.
		/// </summary>
		private static void copyDataRow(DataRow a_src_row, DataRow a_dest_row, string a_column_list, string a_exclude_list, DataRowVersion a_version, bool a_non_null_value_only)
		{
			IDictionary l_include_col = new Hashtable();
			if (a_column_list != null)
			{
				string[] l_cols = a_column_list.Split(new char[] { ',' });
				foreach (string l_col in l_cols)
				{
					l_include_col[l_col.Trim().ToLower()] = l_col;
				}
			}
			IDictionary l_exclude_col = new Hashtable();
			if (a_exclude_list != null)
			{
				string[] l_cols = a_exclude_list.Split(new char[] { ',' });
				foreach (string l_col in l_cols)
				{
					l_exclude_col[l_col.Trim().ToLower()] = l_col;
				}
			}

			DataColumn l_dest_col;
			foreach (DataColumn l_src_col in a_src_row.Table.Columns)
			{
				l_dest_col = a_dest_row.Table.Columns[l_src_col.ColumnName];
				if (l_dest_col != null && !l_dest_col.ReadOnly)
				{
                    string l_col_name = l_src_col.ColumnName.ToLower();
					if ((a_column_list == null || l_include_col.Contains(l_col_name)) && (a_exclude_list == null || !l_exclude_col.Contains(l_col_name)))
					{
                        // With a_non_null_value_only, a DBNull source value leaves the destination
                        // value as it was, which is how copyDataRowNonNullValue merges partial
                        // rows.
                        if (!a_non_null_value_only || a_src_row[l_src_col.ColumnName, a_version] != Convert.DBNull)
                        {
                            a_dest_row[l_src_col.ColumnName] = a_src_row[l_src_col.ColumnName, a_version];
                        }
					}
				}
			}
		}

		/// <summary>
		/// Hyphenated 36-character form from Guid.ToString().
		/// </summary>
		public static string newGuid()
		{
			return Guid.NewGuid().ToString();
		}

		/// <summary>
		/// Prints one line per exception down the inner-exception chain, prefixed with the sender's
		/// full type name or "Static" when there is no sender.
		/// </summary>
		public static void showExceptionMessage(object a_source, Exception a_exception)
		{
			Exception l_ex = a_exception;
			string l_source = a_source == null ? "Static" : a_source.GetType().ToString();
			while (l_ex != null)
			{
				console_WriteLine(l_source + ":" + l_ex.Message);
				l_ex = l_ex.InnerException;
			}
		}

		/// <summary>
		/// Matches "big5" and "gb" exactly, case included; every other value, null too, falls back
		/// to ASCII.
		/// </summary>
		public static Encoding getLanguageEncoding(string a_lang)
		{
			if (a_lang == "big5")
			{
				return Encoding.GetEncoding("Big5");
			}
			else if (a_lang == "gb")
			{
				return Encoding.GetEncoding("GB2312");
			}
			else
			{
				return Encoding.ASCII;
			}
		}

		/// <summary>
		/// Returns the first address resolved for this machine's host name; an empty address list
		/// makes the index throw.
		/// </summary>
		public static IPAddress getLocalIPAddress()
		{
			return Dns.GetHostByName(Dns.GetHostName()).AddressList[0];
		}

        /// <summary>
        /// Reads exactly a_size bytes unless the stream ends first. Stream.Read may return fewer
        /// bytes than asked, so the loop keeps filling the remainder: for a_size 10, reads of 6 and
        /// then 4 fill offsets 0-5 and 6-9. A read of 0 ends the loop and leaves the unfilled tail
        /// zero, so the result is a_size long either way. Zero or negative size returns an empty
        /// array.
        /// </summary>
        public static byte[] getBytesFromInputStream(Stream a_reader, int a_size)
        {
            if (a_size > 0)
            {

                int l_rem_size = a_size;
                byte[] l_ret_data = new byte[a_size];
                bool l_cont = true;
                byte[] l_buffer;
                while (l_rem_size > 0 && l_cont)
                {
                    l_buffer = new byte[l_rem_size];
                    int l_actual_size = a_reader.Read(l_buffer, 0, l_rem_size);
                    if (l_actual_size > 0)
                    {
                        Array.Copy(l_buffer, 0, l_ret_data, a_size - l_rem_size, l_actual_size);
                        l_rem_size -= l_actual_size;
                    }
                    else
                    {
                        l_cont = false;
                    }
                }
                return l_ret_data;
            }
            else
            {
                return new byte[0];
            }

        }

		/// <summary>
		/// Converts text by the DataType tag. Number goes through toDecimal, which yields 0 for bad
		/// text; DateTime goes through toDateTime with the default format, which yields
		/// DateTime.MinValue; Boolean uses Boolean.Parse, which throws. Other tags return the text
		/// unchanged, and null text returns null.
		/// </summary>
		public static object parseObject(string a_text, DataType a_type)
		{
			if (a_text == null)
			{
				return null;
			}
			switch (a_type)
			{
				case DataType.Number:
					{
						return Library.toDecimal(a_text);
					}
				case DataType.DateTime:
					{
						return Library.toDateTime(a_text);
					}
				case DataType.Boolean:
					{
						return Boolean.Parse(a_text);
					}
				default:
					{
						return a_text;
					}
			}

		}

        /// <summary>
        /// The suffix must be an uppercase B, M or K on text longer than one character: "1.5K"
        /// gives 1500. "2m" and a bare "K" skip the multiplier and go whole to toDecimal, which
        /// returns 0 for both.
        /// </summary>
        public static decimal toDecimalFromShortFormString(string a_value)
        {
			if (a_value != null && a_value.Length>1)
			{
				string l_last = a_value.Substring(a_value.Length - 1, 1);
				int l_mul = 1;
				if (l_last == "B")
				{
					l_mul = 1000000000;
				}
				else if (l_last == "M")
				{
					l_mul = 1000000;
				}
				else if (l_last == "K")
				{
					l_mul = 1000;
				}
                if (l_mul > 1) return Library.toDecimal(a_value.Substring(0, a_value.Length - 1)) * l_mul;
			}
			return Library.toDecimal(a_value);
        }


        /// <summary>
        /// Case-insensitive variant: "2m" gives 2000000, blank text gives 0, and text without a
        /// suffix is converted whole.
        /// </summary>
        public static decimal fromShortFormString(string a_str)
        {
            if (Library.isEmpty(a_str))
            {
                return 0;
            }
            string l_c = a_str.Substring(a_str.Length - 1, 1).ToUpper();
            string l_str = a_str.Substring(0, a_str.Length - 1);
            if (l_c == "K")
            {
                return Library.toDecimal(l_str) * 1000;
            }
            else if (l_c == "M")
            {
                return Library.toDecimal(l_str) * 1000000;
            }
            else if (l_c == "B")
            {
                return Library.toDecimal(l_str) * 1000000000;
            }
            return Library.toDecimal(a_str);
        }

        /// <summary>
        /// Scales by the largest of billion, million or thousand that fits and keeps up to two
        /// decimals: 1234567 gives "1.23M", 1500 gives "1.5K", 999 gives "999". Anything below
        /// 1000, negatives included, is printed unscaled.
        /// </summary>
        public static string toShortFormString(decimal a_value)
        {
            if (a_value >= 1000000000)
            {
                return (a_value / 1000000000).ToString("###0.##") + "B";
            }
            else if (a_value >= 1000000)
            {
                return (a_value / 1000000).ToString("###0.##") + "M";
            }
            else if (a_value >= 1000)
            {
                return (a_value / 1000).ToString("###0.##") + "K";
            }
            else
            {
                return a_value.ToString();
            }
        }

		/// <summary>
		/// The format string applies only to decimal and DateTime; other values use plain ToString,
		/// and null gives an empty string.
		/// </summary>
		public static string formatObject(object a_value, string a_format_string)
		{
			if (a_value == null)
			{
				return "";
			}
			else if (a_value is decimal)
			{
				return ((decimal)a_value).ToString(a_format_string);
			}
			else if (a_value is DateTime)
			{
				return ((DateTime)a_value).ToString(a_format_string);
			}
			else
			{
				return a_value.ToString();
			}
		}

        /// <summary>
        /// Loads XML with its embedded schema into a DataSet, closing the stream whatever happens,
        /// and returns a copy of the first table; XML that yields no table makes the Tables[0]
        /// lookup throw.
        /// </summary>
        public static DataTable getDataTableFromFileStream(Stream a_file)
        {
            DataSet l_ds = new DataSet();
            try
            {
                l_ds.ReadXml(a_file, XmlReadMode.ReadSchema);
            }
            finally
            {
                if (a_file != null)
                {
                    a_file.Close();
                }
     
            }
            return l_ds.Tables[0].Copy();
        }
		public static DataTable getDataTableFromFile(string a_file)
		{
            return getDataTableFromFileStream(File.OpenRead(a_file));
		}

		public static DataTable getDataTableFromSettingFile(string a_file)
		{
			Library.debugOut("Library", "reading server config file - " + a_file);
            // The name is appended to AppInfo.DirectorySystemData with no separator added,
            // followed by ".xml".
            return getDataTableFromFile(AppInfo.DirectorySystemData + a_file + ".xml");
		}

		/// <summary>
		/// Indexes rows by the string form of a key column; with a repeated key the later row
		/// replaces the earlier one.
		/// </summary>
		public static IDictionary getFileSetting(DataTable a_table, string a_key_field)
		{
			IDictionary l_sysdesc = new Hashtable();
			foreach (DataRow l_row in a_table.Rows)
			{
				l_sysdesc[l_row[a_key_field].ToString()] = l_row;
			}
			return l_sysdesc;
		}

        /// <summary>
        /// Groups rows by key into lists in table order, keeping every duplicate.
        /// </summary>
        public static IDictionary getFileSettingList(DataTable a_table, string a_key_field)
        {
            IDictionary l_sysdesc = new Hashtable();
            foreach (DataRow l_row in a_table.Rows)
            {
                string l_key = l_row[a_key_field].ToString();
                IList l_list = l_sysdesc[l_key] as IList;
                if (l_list == null)
                {
                    l_list = new ArrayList();
                    l_sysdesc[l_key] = l_list;
                }
                l_list.Add(l_row);
            }
            return l_sysdesc;
        }

        /// <summary>
        /// Splits the table into one schema clone per key value, each holding copies of its rows
        /// marked Unchanged by AcceptChanges. A null table gives an empty dictionary.
        /// </summary>
        public static IDictionary getFileSettingDataTable(DataTable a_table, string a_key_field)
        {
            IDictionary l_list = new Hashtable();
            if (a_table != null)
            {
                foreach (DataRow l_row in a_table.Rows)
                {
                    string l_key = l_row[a_key_field].ToString();
                    DataTable l_table = l_list[l_key] as DataTable;
                    if (l_table == null)
                    {
                        l_table = a_table.Clone();
                        l_list[l_key] = l_table;
                    }
                    DataRow l_new_row = l_table.NewRow();
                    Library.copyDataRow(l_row, l_new_row);
                    l_table.Rows.Add(l_new_row);
                    l_table.AcceptChanges();
                }
            }
            return l_list;
        }

        /// <summary>
        /// FileMode.Create truncates an existing file; the finally block closes the stream even
        /// when Write throws.
        /// </summary>
        public static void writeBinaryFile(string a_filename, byte[] a_data)
        {
            FileStream l_f = null;
            try
            {
                l_f = new FileStream(a_filename, FileMode.Create, FileAccess.Write);
                l_f.Write(a_data, 0, a_data.Length);
            }
            finally
            {
                if (l_f != null)
                {
                    l_f.Close();
                }
            }
        }



        /// <summary>
        /// An empty XmlSerializerNamespaces stops the serializer from adding its default xsi and
        /// xsd namespace declarations. The text is read after Close, which StringWriter permits.
        /// </summary>
        public static string toXml(object a_obj)
        {
            TextWriter l_writer = null;
            try
            {
                l_writer = new StringWriter();
                XmlSerializer l_serializer = new XmlSerializer(a_obj.GetType());
                l_serializer.Serialize(l_writer, a_obj, new XmlSerializerNamespaces());
            }
            finally
            {
                if (l_writer != null)
                {
                    l_writer.Close();
                }
            }
            return l_writer.ToString();
        }

        /// <summary>
        /// Writes with Encoding.Default, the system ANSI code page, and replaces any existing file
        /// because append is false.
        /// </summary>
        public static void writeXmlFile(string a_filename, object a_data)
        {
            StreamWriter l_writer = null;
            try
            {
                l_writer = new StreamWriter(a_filename, false, Encoding.Default);
                XmlSerializer l_serializer = new XmlSerializer(a_data.GetType());
                l_serializer.Serialize(l_writer, a_data, new XmlSerializerNamespaces());
            }
            finally
            {
                if (l_writer != null)
                {
                    l_writer.Close();
                }
            }
        }

        /// <summary>
        /// File.CreateText overwrites an existing file and writes UTF-8; WriteLine adds a line
        /// break after the text.
        /// </summary>
        public static void writeTextFile(string a_filename, string a_data)
        {
            StreamWriter l_writer = null;
            try
            {
                l_writer = File.CreateText(a_filename);
                l_writer.WriteLine(a_data);
            }
            finally
            {
                if (l_writer != null)
                {
                    l_writer.Close();
                }
            }
        }

        /// <summary>
        /// Copies the file into memory in 100000-byte chunks until Read returns 0; both streams are
        /// closed in the finally block.
        /// </summary>
        public static byte[] readBinaryFile(string a_filename)
        {
            MemoryStream l_ms = null;
            System.IO.Stream l_input = null;
            try
            {
                l_ms = new MemoryStream();
                l_input = new BufferedStream(File.OpenRead(a_filename));
                int l_len;
                byte[] l_buffer = new byte[100000];

                while ((l_len = l_input.Read(l_buffer, 0, l_buffer.Length)) > 0)
                {
                    l_ms.Write(l_buffer, 0, l_len);
                }
                return l_ms.ToArray();
            }
            finally
            {
                if (l_input != null)
                {
                    l_input.Close();
                }
                if (l_ms != null)
                {
                    l_ms.Close();
                }
            }
        }

        /// <summary>
        /// Looks up a manifest resource of the assembly that holds this class by its full resource
        /// name; a missing resource throws with a hint to mark the file as embedded.
        /// </summary>
        public static string readExecutingAssemblyTextFile(string a_filename)
        {
            Stream l_input = Assembly.GetExecutingAssembly().GetManifestResourceStream(a_filename);
            if (l_input == null)
            {
                throw new Exception("File " + a_filename + " does not exist in Executing Assembly, make sure the file is marked as embedded resource when compilation");
            }
            using (StreamReader l_reader = new StreamReader(l_input))
            {
                return l_reader.ReadToEnd();
            }
        }

		public static string readTextFile(string a_filename)
        {

            StreamReader l_t = null;
            try
            {
                l_t = File.OpenText(a_filename);
                return l_t.ReadToEnd();
            }
            finally
            {
                if (l_t != null)
                {
                    l_t.Close();
                }
            }
		}

        public static XmlDocument readXmlFile(Stream a_stream)
        {
            XmlDocument l_doc = new XmlDocument();
            l_doc.Load(a_stream);
            return l_doc;
        }

        public static XmlDocument readXmlFile(string a_file_name)
        {
            FileStream l_file = null;
            try
            {
                l_file = File.OpenRead(a_file_name);
                return Library.readXmlFile(l_file);
            }
            finally
            {
                if (l_file!=null)
                {
                    l_file.Close();
                }
            }
        }

        /// <summary>
        /// Any deserialization failure, malformed XML or a null string included, returns
        /// a_default_obj instead of throwing; only a null type throws.
        /// </summary>
        public static object readObjectFromXml(string a_xml, Type a_type, object a_default_obj)
        {
            if (a_type == null)
            {
                throw new Exception("Type cannot be null");
            }

            StringReader l_reader = null;
            try
            {
                l_reader = new StringReader(a_xml);
                XmlSerializer l_xmls = new XmlSerializer(a_type);
                return l_xmls.Deserialize(l_reader);
            }
            catch (Exception)
            {
                return a_default_obj;
            }
            finally
            {
                if (l_reader != null)
                {
                    l_reader.Close();
                }
            }
        }

        /// <summary>
        /// Unlike readObjectFromXml, errors here reach the caller; the file is closed either way.
        /// </summary>
        public static object readObjectFromXmlFile(string a_file_name, Type a_type)
        {
            FileStream l_file = null;
            try
            {
                l_file = File.OpenRead(a_file_name);
                XmlSerializer l_xmls = new XmlSerializer(a_type);
                return l_xmls.Deserialize(l_file);
            }
            finally
            {
                if (l_file != null)
                {
                    l_file.Close();
                }
            }
        }

        /// <summary>
        /// Orders controls top to bottom by Location.Y, then left to right by X, which is the order
        /// resetControlTabOrder numbers them in.
        /// </summary>
        private class TabOrderComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                Control l_1 = (Control)x;
                Control l_2 = (Control)y;
                if (l_1.Location.Y < l_2.Location.Y)
                {
                    return -1;
                }
                else if (l_1.Location.Y > l_2.Location.Y)
                {
                    return 1;
                }
                else
                {
                    return l_1.Location.X - l_2.Location.X;
                }
            }
        }

        /// <summary>
        /// Renumbers only the direct children of the container, starting at 0; nested containers
        /// keep their own tab numbering.
        /// </summary>
        public static void resetControlTabOrder(Control a_container)
        {
            ArrayList l_controls = new ArrayList(a_container.Controls);
            l_controls.Sort(new TabOrderComparer());
            int l_i = 0;
            foreach (Control l_con in l_controls)
            {
                l_con.TabIndex = l_i++;
            }
        }

        /// <summary>
        /// Hands the name to Process.Start, which can run an executable or open a document through
        /// its file association.
        /// </summary>
        public static void startProcess(string a_process_name)
        {
            System.Diagnostics.Process.Start(a_process_name);
        }

		public static DateTime toDateTime(object a_value)
		{
			return Library.toDateTime(a_value, Constants.FormatDateTime);
		}

		/// <summary>
		/// Null, DBNull and text that does not match the format exactly all give DateTime.MinValue,
		/// and a DateTime passes straight through. A null provider makes ParseExact use the current
		/// culture.
		/// </summary>
		public static DateTime toDateTime(object a_value, string a_format)
		{
			if (a_value == null || Object.Equals(a_value, Convert.DBNull))
			{
				return DateTime.MinValue;
			}
			if (a_value is DateTime)
			{
				return (DateTime)a_value;
			}
			try
			{
				return DateTime.ParseExact(a_value.ToString(), a_format, null);
			}
			catch (Exception)
			{
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// Same checks as toDateTime, answering whether conversion would succeed; a DateTime value
		/// counts as valid.
		/// </summary>
		public static bool isValidDateTimeFormat(object a_value, string a_format)
		{
			if (a_value == null || Object.Equals(a_value, Convert.DBNull))
			{
				return false;
			}
			if (a_value is DateTime)
			{
				return true;
			}
			try
			{
				DateTime.ParseExact(a_value.ToString(), a_format, null);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Thousands separators are stripped before conversion, so "1,234.5" gives 1234.5; null,
		/// DBNull and unconvertible values give 0.
		/// </summary>
		public static double toDouble(object a_value)
		{
			if (a_value is double)
			{
				return (double)a_value;
			}
			if (a_value == null || Object.Equals(a_value, Convert.DBNull))
			{
				return 0;
			}
			try
			{
				return Convert.ToDouble(a_value.ToString().Replace(",", ""));
			}
			catch (Exception)
			{
				return 0;
			}
		}

		public static string toString(object a_value)
		{
			if (a_value is string)
			{
				return (string)a_value;
			}
			if (a_value == null)
			{
				return null;
			}
			return a_value.ToString();
		}

		public static decimal toDecimal(object a_value)
		{
			if (a_value is decimal)
			{
				return (decimal)a_value;
			}
			if (a_value == null || Object.Equals(a_value, Convert.DBNull))
			{
				return 0;
			}
			try
			{
				return Convert.ToDecimal(a_value.ToString().Replace(",", ""));
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// Unlike toDecimal, commas are not stripped, so "1,234" gives 0. Convert.ToInt32 rounds a
		/// double to the nearest even integer on ties: 2.5 gives 2 and 3.5 gives 4.
		/// </summary>
		public static int toInt(object a_value)
		{
			if (a_value is int)
			{
				return (int)a_value;
			}
			if (a_value == null || Object.Equals(a_value, Convert.DBNull))
			{
				return 0;
			}
			try
			{
				return Convert.ToInt32(a_value);
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// Maps the DataType tag to a CLR column type; unlisted tags become string.
		/// </summary>
		public static Type toDataType(DataType a_type)
		{
			switch (a_type)
			{
				case DataType.Boolean:
					return typeof(bool);
				case DataType.DateTime:
					return typeof(DateTime);
				case DataType.Number:
					return typeof(decimal);
				default:
					return typeof(string);
			}
		}

		/// <summary>
		/// Dumps the public static fields of the object's runtime type into a two-column table of
		/// field name and ToString value, leaving value as DBNull for null fields. Properties are
		/// not included.
		/// </summary>
		public static DataTable serializePublicStaticFieldToDataTable(object a_obj)
		{
			Type l_type = a_obj.GetType();
			DataTable l_table = new DataTable();
			l_table.Columns.Add("field_name", typeof(string));
			l_table.Columns.Add("value", typeof(string));
			DataRow l_row;
			object l_val;
			// only fild can be get or set
			FieldInfo[] l_fields = l_type.GetFields(BindingFlags.Static | BindingFlags.Public);
			foreach (FieldInfo l_field in l_fields)
			{
				l_row = l_table.NewRow();
				l_row["field_name"] = l_field.Name;
				l_val = l_field.GetValue(a_obj);
				if (l_val != null)
				{
					l_row["value"] = l_val.ToString();
				}
				l_table.Rows.Add(l_row);
			}
			return l_table;
		}

		/// <summary>
		/// Writes values back by field name, skipping rows with empty values or unknown names.
		/// Int32 fields are parsed with Convert.ToInt32, and every other field receives the string
		/// as is, so it must accept a string.
		/// </summary>
		public static void deserializePublicStaticFieldToDataTable(object a_obj, DataTable a_table)
		{
			Type l_type = a_obj.GetType();
			FieldInfo l_field;
			string l_val;
			foreach (DataRow l_row in a_table.Rows)
			{
				if (!isEmpty(l_row["value"]))
				{
					l_field = l_type.GetField(l_row["field_name"].ToString());
					if (l_field != null)
					{
						l_val = l_row["value"].ToString();
						if (l_field.FieldType.Equals(typeof(Int32)))
						{
							l_field.SetValue(a_obj, Convert.ToInt32(l_val));
						}
						else
						{
							l_field.SetValue(a_obj, l_val);
						}
					}
				}
			}
		}

        /// <summary>
        /// Same layout as debugOut without the "D:" prefix.
        /// </summary>
        public static void logMessage(object a_obj, object a_msg, params object[] a_param)
        {
            string l_t = a_obj is string ? a_obj.ToString() : a_obj == null ? "" : a_obj.GetType().Name;
            if (a_param == null || a_param.Length == 0)
            {
                console_WriteLine("[{0}]:{1}={2}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffff"), l_t, a_msg);

            }
            else
            {
                console_WriteLine("[{0}]:{1}={2}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffff"), l_t, string.Format(a_msg.ToString(), a_param));
            }
        }

		/// <summary>
		/// The timestamp is written without a line break ahead of the messages. For each exception
		/// down the inner chain it prints the message and the full ToString, and a ServerException
		/// also adds its server-side stack trace.
		/// </summary>
		public static void errHandle(object a_sender, Exception a_exception)
		{
			console_Write("[" + DateTime.Now + "]");
			Exception l_ex = a_exception;
			while (l_ex != null)
			{
				console_WriteLine(l_ex.Message);
				console_WriteLine(l_ex.ToString());
				if (l_ex is ServerException)
				{
					console_WriteLine("Server Exception Stack Trace");
					console_WriteLine(((ServerException)l_ex).getServerExceptionStackTrace());
				}
				l_ex = l_ex.InnerException;
			}
		}

		public static Stream compressStream(Stream a_output)
		{
            return ZipCompression.compressStream(a_output);
		}

        public static void compressStream(Stream a_input, Stream a_output)
        {
            ZipCompression.Compress(a_input, a_output);
        }

        public static void decompressStream(Stream a_input, Stream a_output)
        {
            ZipCompression.Decompress(a_input, a_output);
        }

        public static byte[] exportCsv(DataTable a_table)
        {
            return exportCsv(a_table, Encoding.UTF8);
        }

        public static byte[] exportCsv(DataTable a_table, Encoding a_encoding)
        {
            return exportCsv(a_table, a_encoding, null);
        }

        /// <summary>
        /// exportCsv closes the writer and with it the memory stream; ToArray still returns the
        /// bytes after that.
        /// </summary>
        public static byte[] exportCsv(DataTable a_table, Encoding a_encoding, string[] a_col_name)
        {
            MemoryStream l_ms = new MemoryStream();
            Library.exportCsv(l_ms, a_table, a_encoding, a_col_name);
            l_ms.Close();
            return l_ms.ToArray();
        }

        /// <summary>
        /// Writes a CSV with a quoted header row and one line per current row. A null column list
        /// takes all columns in order, and requested names missing from the table are dropped
        /// silently. Closing the StreamWriter at the end closes a_stream too; with Encoding.UTF8 a
        /// byte-order mark is written first.
        /// </summary>
        public static void exportCsv(Stream a_stream, DataTable a_table, Encoding a_encoding, string[] a_col_name)
        {
            IList l_cols = new ArrayList();
            if (a_col_name == null)
            {
                for (int l_i = 0; l_i < a_table.Columns.Count; l_i++)
                {
                    l_cols.Add(a_table.Columns[l_i].ColumnName);
                }
            }
            else
            {
                for (int l_i = 0; l_i < a_col_name.Length; l_i++)
                {
                    if (a_table.Columns[a_col_name[l_i]] != null)
                    {
                        l_cols.Add(a_col_name[l_i]);
                    }
                }
            }
            TextWriter l_writer = new StreamWriter(a_stream, a_encoding);
            for (int l_i = 0; l_i < l_cols.Count; l_i++)
            {
                if (l_i > 0)
                {
                    l_writer.Write(",");
                }
                l_writer.Write("\"" + l_cols[l_i] + "\"");
            }
            l_writer.WriteLine();


            foreach (DataRow l_row in a_table.Select())
            {
                for (int l_i = 0; l_i < l_cols.Count; l_i++)
                {
                    if (l_i > 0)
                    {
                        l_writer.Write(",");
                    }
                    if (a_table.Columns[l_cols[l_i].ToString()].DataType == typeof(string))
                    {
                        // String values are quoted with inner quotes doubled, so He said "hi"
                        // becomes "He said ""hi""", keeping commas and quotes inside one field.
                        l_writer.Write("\"" + l_row[l_cols[l_i].ToString()].ToString().Replace("\"", "\"\"") + "\"");

                    }
                    else if (a_table.Columns[l_cols[l_i].ToString()].DataType == typeof(DateTime))
                    {
                        // Dates print in Constants.FormatDate, with the time appended only when
                        // its Constants.FormatTime text differs from "00:00:00"; DBNull leaves the
                        // field empty.
                        if (l_row[l_cols[l_i].ToString()] != Convert.DBNull)
                        {
                            DateTime l_d = Library.toDateTime(l_row[l_cols[l_i].ToString()]);
                            l_writer.Write(l_d.ToString(Constants.FormatDate));
                            string l_t = l_d.ToString(Constants.FormatTime);
                            if (l_t != "00:00:00")
                            {
                                l_writer.Write(" " + l_t);
                            }
                        }
                    }
                    else
                    {
                        // Other types are written through ToString without quotes; DBNull writes
                        // nothing.
                        l_writer.Write(l_row[l_cols[l_i].ToString()]);
                    }
                }
                l_writer.WriteLine();
            }
            l_writer.Close();
        }

		/// <summary>
		/// Runs the whole array through compressStream into a fresh memory stream and returns its
		/// bytes; decompressByteArray below undoes it the same way.
		/// </summary>
		public static byte[] compressByteArray(byte[] a_input)
		{
            MemoryStream l_input = new MemoryStream(a_input);
            MemoryStream l_output = new MemoryStream();
            Library.compressStream(l_input, l_output);
            return l_output.ToArray();
		}

		public static byte[] decompressByteArray(byte[] a_input)
		{
            MemoryStream l_input = new MemoryStream(a_input);
            MemoryStream l_output = new MemoryStream();
            Library.decompressStream(l_input, l_output);
            return l_output.ToArray();
		}

        /// <summary>
        /// Adds or replaces one message in its language's cached dictionary, loading that
        /// dictionary first when needed.
        /// </summary>
        public static void addMsgResItem(MsgResItem a_msg_item)
        {
            IDictionary l_dict = Library.getMsgs(a_msg_item.language);
            l_dict[a_msg_item.resKey] = a_msg_item.resValue;
        }

        /// <summary>
        /// Returns the message dictionary for a language, built once from the class name registered
        /// by setMsgClassName. If that class is missing or fails to construct, the error is logged
        /// and an empty Hashtable is cached, so later calls for that language get the empty one
        /// without retrying; setMsgClassName therefore has to run before the first lookup.
        /// </summary>
        public static IDictionary getMsgs(string a_language)
        {
            IDictionary l_msgs = (IDictionary)AppInfo.msgCache[a_language];
            if (l_msgs == null)
            {
                try
                {
                    l_msgs = (IDictionary)Activator.CreateInstance(Library.getType((string)AppInfo.msgClassCache[a_language]));
                }
                catch (Exception e)
                {
                    
                    logMessage("Library", "No msg class defined for that language or msg cache class "+AppInfo.msgClassCache[a_language]+" cannot be found");
                    Library.errHandle("Library", e);
                    l_msgs = new Hashtable(); 
                }
                AppInfo.msgCache[a_language]=l_msgs;
            }
            return l_msgs;
        }

        public static void setMsgClassName(string a_language, string a_class_name)
        {
            AppInfo.msgClassCache[a_language]=a_class_name;
        }

        /// <summary>
        /// Like msg, but an unknown key gives null instead of the "=key" marker.
        /// </summary>
        public static string findMsg(string a_language, string a_key, params string[] a_param)
        {
            IDictionary l_msgs = getMsgs(a_language);
            string l_msg = (string)l_msgs[a_key];
            if (l_msg == null)
            {
                return null;
            }
            else
            {
                return Library.msg(a_language, a_key, a_param);
            }
        }
        /// <summary>
        /// A missing key yields "=" plus the key so the gap shows on screen. Literal backslash-n
        /// sequences in the text become real line breaks, and each parameter is localized before
        /// String.Format fills the placeholders.
        /// </summary>
        public static string msg(string a_language, string a_key, params string[] a_param)
        {
            IDictionary l_msgs = getMsgs(a_language);
            string l_msg = (string)l_msgs[a_key];
            if (l_msg == null)
            {
                return "="+a_key;
            }
            l_msg = l_msg.Replace("\\n", Environment.NewLine);
            try
            {
                string[] l_final_param = null;
                if (a_param != null)
                {
                    l_final_param = new string[a_param.Length];
                    for (int l_i = 0; l_i < a_param.Length; l_i++)
                    {
                        l_final_param[l_i] = Library.getLocalizedString(a_language, a_param[l_i]);
                    }
                }
                // A format error, or a null parameter array, lands in the catch and returns the
                // text with its placeholders unfilled.
                return string.Format(l_msg, l_final_param);
            }
            catch (Exception)
            {
                return l_msg;
            }
        }

        /// <summary>
        /// Blank text gives string.Empty. The text goes with the language's message dictionary to
        /// TemplateConvertor.convertTemplate using "[" and "]" as delimiters, and a result starting
        /// with "=" is then looked up as a message key: "=Error.NullValue" returns msg for key
        /// Error.NullValue.
        /// </summary>
        public static string getLocalizedString(string a_language, string a_text)
        {
            if (Library.isEmpty(a_text))
            {
                return string.Empty;
            }
            string l_localized_str = a_text;
            // check prompt
            IDictionary l_msg = getMsgs(a_language);

            l_localized_str = TemplateConvertor.convertTemplate("[", "]", l_localized_str, l_msg);

            if (l_localized_str.StartsWith("="))
            {
                return Library.msg(a_language, l_localized_str.Substring(1));
            }
            else
            {
                return l_localized_str;
            }
        }

		/// <summary>
		/// Concatenates arrays in argument order, skipping null entries: {1,2}, null, {3} gives
		/// {1,2,3}. The first pass sizes the result so each array is copied once.
		/// </summary>
		public static byte[] mergeBytes(params byte[][] a_data)
		{
			int l_len = 0;
			foreach (byte[] l_byte in a_data)
			{
				if (l_byte != null)
				{
					l_len += l_byte.Length;
				}
			}

			byte[] l_ret = new byte[l_len];
			int l_i = 0;
			// copy array
			foreach (byte[] l_byte in a_data)
			{
				if (l_byte == null)
				{
					continue;
				}
				Array.Copy(l_byte, 0, l_ret, l_i, l_byte.Length);
				l_i += l_byte.Length;

			}
			return l_ret;
		}
        /// <summary>
        /// A blank condition gives null; otherwise a new row carries the text as replace parameter
        /// "lookup_cond".
        /// </summary>
        public static SqlParameterRow lookupCondSqlParameterRow(string a_lookup_cond)
        {
            SqlParameterRow l_row = null;
            if (!Library.isEmpty(a_lookup_cond))
            {
                l_row = new SqlParameterRow();
                l_row.addSqlReplaceParameter("lookup_cond", a_lookup_cond);
            }
            return l_row;
        }                               
        /// <summary>
        /// Builds each row's display name from its key and the localized text at
        /// Constants.ResSysLookup + sys_lookup_key + "." + lookup_key. Without a shortcut the name
        /// is "key - text"; with one it is "shortcut - text (key)", so shortcut X, key A and text
        /// Apple give "X - Apple (A)".
        /// </summary>
        public static void processSysLookupTable(string a_language, DataTable a_table)
        {
            foreach (DataRow l_lookup_row in a_table.Rows)
            {
                if (Library.isEmpty(l_lookup_row["shortcut"]))
                {
                    l_lookup_row["name"] = l_lookup_row["lookup_key"] + " - " + Library.msg(a_language, Constants.ResSysLookup + l_lookup_row["sys_lookup_key"] + "." + l_lookup_row["lookup_key"]);
                }
                else
                {
                    l_lookup_row["name"] = l_lookup_row["shortcut"] + " - " + Library.msg(a_language, Constants.ResSysLookup + l_lookup_row["sys_lookup_key"] + "." + l_lookup_row["lookup_key"]) + " (" + l_lookup_row["lookup_key"] + ")";
                }
                // AcceptChanges runs after each row and commits the whole table, so the table ends
                // with no pending changes.
                a_table.AcceptChanges();
            }
        }
        public static void logConsole(string a_dir, string a_file_prefix, int a_log_retain_day)
        {
            logConsole(a_dir, a_file_prefix, "log", a_log_retain_day);
        }
        /// <summary>
        /// Redirects Console.Out to a new file in a_dir named prefix + yyyyMMdd.HHmmss + "." +
        /// extension, with AutoFlush so each write reaches the file at once. The previous writer is
        /// closed before the swap, and old logs are pruned afterwards.
        /// </summary>
        public static void logConsole(string a_dir, string a_file_prefix, string a_ext, int a_log_retain_day)
        {
            
            string l_filename = a_dir + "/" + a_file_prefix + DateTime.Now.ToString("yyyyMMdd.HHmmss") + "." + a_ext;
            StreamWriter l_writer = new StreamWriter(new ConsoleFileStream(l_filename, FileMode.Create));
            l_writer.AutoFlush = true;
            if (Console.Out != null)
            {
                Console.Out.Close();
            }
            Console.SetOut(l_writer);
            deleteOldFiles(a_dir, a_file_prefix, a_ext, a_log_retain_day);
        }

        /// <summary>
        /// Deletes files matching prefix*.ext whose names sort before the prefix plus the cutoff
        /// date, a_log_retain_day days before today. A file from the cutoff day itself carries a
        /// time after the date, sorts after the cutoff and is kept. Zero or negative retention
        /// deletes nothing, and a failed delete is logged while the loop goes on.
        /// </summary>
        public static void deleteOldFiles(string a_dir, string a_file_prefix, string a_ext, int a_log_retain_day)
        {
            if (a_log_retain_day > 0)
            {
                string l_older = a_file_prefix + DateTime.Today.AddDays(-a_log_retain_day).ToString("yyyyMMdd");
                string[] l_files = Directory.GetFiles(a_dir, a_file_prefix + "*." + a_ext);
                foreach (string l_file in l_files)
                {
                    try
                    {
                        string l_name = new FileInfo(l_file).Name;
                        if (l_name.CompareTo(l_older) < 0)
                        {
                            File.Delete(l_file);
                        }
                    }
                    catch (Exception e)
                    {
                        Library.errHandle("Library", e); 
                    }
                }
            }
        }


        /// <summary>
        /// Builds one message per exception down the inner chain, one per line: AppException
        /// localizes itself, ServerException text goes through getLocalizedString, and anything
        /// else uses Message as is.
        /// </summary>
        public static string getLocalizedExceptionMessage(string a_language, Exception a_exception)
        {
            string l_msg = null;
            if (a_exception is AppException)
            {
                AppException l_app_e = (AppException)a_exception;
                l_msg = l_app_e.getLocalizedExceptionMessage(a_language);
            }
            else if (a_exception is ServerException)
            {
                l_msg = getLocalizedString(a_language, a_exception.Message);
            }
            else
            {
                l_msg = a_exception.Message;
            }
            if (a_exception.InnerException != null)
            {
                l_msg += Environment.NewLine + getLocalizedExceptionMessage(a_language, a_exception.InnerException);
            }
            return l_msg;
        }

        /// <summary>
        /// Formats with "g", so combined flags come out as names such as "S, Control".
        /// </summary>
        public static string keyCodeToText(Keys a_key)
        {
            return Enum.Format(typeof(Keys), a_key, "g");
        }

        /// <summary>
        /// Parses names as keyCodeToText produces them, comma-separated combinations included; text
        /// that fails to parse, null too, gives Keys.None.
        /// </summary>
        public static Keys keyTextToCode(string a_key)
        {

            try
            {
                return (Keys)Enum.Parse(typeof(Keys), a_key);
            }
            catch (Exception)
            {
                return Keys.None; // if invalid text, return null key
            }
        }

        /// <summary>
        /// Checks only the Serializable attribute on the object's own type, not on the objects it
        /// refers to; a null argument throws.
        /// </summary>
        public static bool isObjectSerializable(object a_obj)
        {
            return (a_obj.GetType().Attributes & TypeAttributes.Serializable) == TypeAttributes.Serializable;
        }

        /// <summary>
        /// Uses AppInfo.CurrentEncryptionAlgorithm as the key bytes; decryptBytes(byte[]) below
        /// does the same.
        /// </summary>
        public static byte[] encryptBytes(byte[] data)
        {
            return Library.encryptBytes(AppInfo.CurrentEncryptionAlgorithm, data);
        }

        public static byte[] encryptBytes(byte[] key, byte[] data)
        {
            BlowfishECB l_bfsh = new BlowfishECB(key, 0, key.Length);
            return Library.encryptBytes(l_bfsh, data);
        }

        /// <summary>
        /// Output length is the input rounded up to the block size. Whole blocks are encrypted
        /// straight into data_c, and a trailing partial block is copied into a zero-filled block
        /// and encrypted into the last slot. With an 8-byte block, 13 input bytes give 16 output
        /// bytes: 8 encrypted directly, then 5 plus 3 zeros encrypted at offset 8.
        /// </summary>
        private static byte[] encryptBytes(BlowfishECB blowFish, byte[] data)
        {
            /* Encrypted in increments of 8 */
            int l_block_size = BlowfishECB.BLOCKSIZE;
            int l_len_rem = data.Length % l_block_size;
            int l_len_data = l_len_rem == 0 ? data.Length : data.Length - l_len_rem + l_block_size;
            byte[] data_c = new byte[l_len_data];
            blowFish.Encrypt(data, 0, data_c, 0, data.Length - l_len_rem);

            if (l_len_rem > 0)
            {
                byte[] l_padding = new byte[l_block_size];
                Array.Copy(data, data.Length - l_len_rem, l_padding, 0, l_len_rem);
                blowFish.Encrypt(l_padding, 0, data_c, data.Length - l_len_rem, l_block_size);
            }
            return data_c;
        }

        public static byte[] decryptBytes(byte[] data)
        {
            return Library.decryptBytes(AppInfo.CurrentEncryptionAlgorithm, data);
        }

        public static byte[] decryptBytes(byte[] key, byte[] data)
        {
            BlowfishECB l_bfsh = new BlowfishECB(key, 0, key.Length);
            return Library.decryptBytes(l_bfsh, data);
        }

        /// <summary>
        /// Input must be a whole number of blocks. Output is the same length as the input, so zero
        /// padding added by encryptBytes remains at its end.
        /// </summary>
        private static byte[] decryptBytes(BlowfishECB blowFish, byte[] data)
        {
            if (data.Length % BlowfishECB.BLOCKSIZE > 0)
            {
                throw new Exception("cannot decrypt, data not in multiple of block size");
            }
            byte[] data_d = new byte[data.Length];
            blowFish.Decrypt(data, 0, data_d, 0, data.Length);
            return data_d;
        }

        /// <summary>
        /// Keeps letters, digits and plain spaces, dropping punctuation and other whitespace such
        /// as tabs; Unicode letters and digits count too.
        /// </summary>
        public static string removeSpecialChar(string a_str)
        {
            StringBuilder l_builder = new StringBuilder();

            foreach (char l_c in a_str.ToCharArray())
            {
                if (Char.IsLetterOrDigit(l_c) || l_c == ' ')
                {
                    l_builder.Append(l_c);
                }
            }
            return l_builder.ToString();
        }

        /// <summary>
        /// Hashes the UTF-8 bytes with SHA1 or MD5, named exactly in upper case, and returns
        /// Base64. A blank method returns the input unchanged, and any other name throws.
        /// </summary>
        private static string hashString(string a_hash_method, string a_value)
        {
            if (Library.isEmpty(a_hash_method))
            {
                return a_value;
            }
            System.Security.Cryptography.HashAlgorithm l_hash;
            // create hashed value
            if (a_hash_method == "SHA1")
            {
                l_hash = new System.Security.Cryptography.SHA1CryptoServiceProvider();
            }
            else if (a_hash_method == "MD5")
            {
                l_hash = new System.Security.Cryptography.MD5CryptoServiceProvider();
            }
            else
            {
                throw new Exception("Invalid Setting For HashAlgorithm");
            }
            byte[] l_value_data = System.Text.Encoding.UTF8.GetBytes(a_value);
            byte[] l_hash_data = l_hash.ComputeHash(l_value_data);
            l_hash.Clear();
            return Convert.ToBase64String(l_hash_data);
        }

        /// <summary>
        /// Hashes "user:password", so equal passwords for different users give different values; a
        /// blank method returns the password as given.
        /// </summary>
        public static string encryptPassword(string a_hash_method, string a_user, string a_pw)
        {
            if (isEmpty(a_hash_method))
            {
                return a_pw;
            }
            return hashString(a_hash_method, a_user + ":" + a_pw);
        }

        /// <summary>
        /// Checks comma-separated "from-to" ranges against the time part of a_curr_time formatted
        /// with Constants.FormatTime. Comparison is by string, which matches time order when the
        /// format is fixed-width, zero-padded and 24-hour. Both ends are inclusive, and each entry
        /// needs a '-' or indexing throws.
        /// </summary>
        public static bool isBetweenTimePeriod(DateTime a_curr_time, string a_time)
        {
            if (Library.isEmpty(a_time))
            {
                return false;
            }
            else
            {
                string l_cmp_time = a_curr_time.ToString(Constants.FormatTime);
                foreach (string l_time in a_time.Split(new char[] { ',' }))
                {
                    string[] l_times = l_time.Split(new char[] { '-' });
                    string l_from = l_times[0].Trim();
                    string l_to = l_times[1].Trim();
                    // A range whose start sorts after its end wraps past midnight: with
                    // "22:00:00-02:00:00", 23:30:00 matches the first half, 01:00:00 the second,
                    // and 12:00:00 neither.
                    if (l_from.CompareTo(l_to) <= 0)
                    {
                        // normal same day
                        if (l_cmp_time.CompareTo(l_from) >= 0 && l_cmp_time.CompareTo(l_to) <= 0)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        // cross day
                        if ((l_from.CompareTo(l_cmp_time) <= 0 && l_cmp_time.CompareTo("24:00:00") <= 0) || ("00:00:00".CompareTo(l_cmp_time) <= 0 && l_cmp_time.CompareTo(l_to) <= 0))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Cuts to at most a_length characters; null and shorter strings come back unchanged.
        /// </summary>
        public static string leftString(string a_str, int a_length)
        {
            if (a_str != null && a_str.Length > a_length)
            {
                return a_str.Substring(0, a_length);
            }
            return a_str;
        }

        /// <summary>
        /// Pads, then cuts, so the result is exactly a_length long: padLeft("abc", 5) gives "
        /// abc", and padLeft("abcdef", 3) gives "abc". Null is treated as empty.
        /// </summary>
        public static string padLeft(string a_str, int a_length)
        {
            a_str = a_str == null ? string.Empty : a_str;
            return Library.leftString(a_str.PadLeft(a_length), a_length);
        }

        public static string padLeft(string a_str, int a_length, char a_pad)
        {
            a_str = a_str == null ? string.Empty : a_str;
            return Library.leftString(a_str.PadLeft(a_length, a_pad), a_length);
        }

        /// <summary>
        /// Same pad-then-cut rule with padding on the right: padRight("ab", 4) gives "ab  ".
        /// </summary>
        public static string padRight(string a_str, int a_length)
        {
            a_str = a_str == null ? string.Empty : a_str;
            return Library.leftString(a_str.PadRight(a_length), a_length);
        }

        public static string padRight(string a_str, int a_length, char a_pad)
        {
            a_str = a_str == null ? string.Empty : a_str;
            return Library.leftString(a_str.PadRight(a_length, a_pad), a_length);
        }


        /// <summary>
        /// Allows Char.IsDigit digits and A to Z after upper-casing; anything else, spaces and
        /// accented letters included, throws AppException "Error.NonAlphaNumeric" carrying the
        /// label.
        /// </summary>
        public static void checkAlphaNumeric(string a_str, string a_label)
        {

            foreach (char l_c in a_str.ToUpper().ToCharArray())
            {
                if (!Char.IsDigit(l_c))
                {
                    if (l_c < 'A' || l_c > 'Z')
                    {
                        throw new AppException("Error.NonAlphaNumeric", new string[] { a_label });
                    }
                }
            }
        }

        /// <summary>
        /// Supports &gt;=, &lt;=, &gt;, &lt; and =; any other operator string returns false.
        /// </summary>
        public static bool compareOperator(string a_operator, decimal a_number1, decimal a_number2)
        {
            if ((a_operator == ">=" && a_number1 >= a_number2)
                || (a_operator == "<=" && a_number1 <= a_number2)
                || (a_operator == ">" && a_number1 > a_number2)
                || (a_operator == "<" && a_number1 < a_number2)
                || (a_operator == "=" && a_number1 == a_number2))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Blocks edits by throwing from the changing events, so adding, changing or deleting a row
        /// fails before the change is applied. The handlers are static, and each further call
        /// subscribes another set.
        /// </summary>
        public static void setDataTableReadOnly(DataTable a_table)
        {
            a_table.RowChanging += new DataRowChangeEventHandler(cachedTable_RowChanging);
            a_table.ColumnChanging += new DataColumnChangeEventHandler(cachedTable_ColumnChanging);
            a_table.RowDeleting += new DataRowChangeEventHandler(cachedTable_RowDeleting);
        }

        private static void cachedTable_ColumnChanging(object sender, DataColumnChangeEventArgs e)
        {
            throw new Exception("Cannot Change Readonly DataTable");
        }

        private static void cachedTable_RowChanging(object sender, DataRowChangeEventArgs e)
        {
            throw new Exception("Cannot Change Readonly DataTable");
        }

        private static void cachedTable_RowDeleting(object sender, DataRowChangeEventArgs e)
        {
            throw new Exception("Cannot Change Readonly DataTable");
        }

        /// <summary>
        /// Logs the subkey names under both registry paths, skipping a path that is absent.
        /// </summary>
        public static void showInstalledCLR()
        {

            Microsoft.Win32.RegistryKey l_regkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\Full");

            if (l_regkey != null)
            {
                foreach (string l_strclr in l_regkey.GetSubKeyNames())
                {
                    Library.logMessage("Library", "installed CLR = " + l_strclr);
                }
                l_regkey.Close();
            }

            l_regkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP");

            if (l_regkey != null)
            {
                foreach (string l_strclr in l_regkey.GetSubKeyNames())
                {
                    Library.logMessage("Library", "installed CLR = " + l_strclr);
                }
                l_regkey.Close();
            }

        }

        public static Decimal round(Decimal a_num, int a_decimals)
        {
            String l_str = (a_num - Decimal.Truncate(a_num)).ToString();
            if (l_str.Length == a_decimals + 3)
            {
                return Math.Round(Library.toDecimal(a_num.ToString() + 1), a_decimals);
            }
            else
            {
                return Math.Round(a_num, a_decimals);
            }
        }

        /// <summary>
        /// Joins non-blank strings with the delimiter: ("-", "a", "", "b") gives "a-b".
        /// </summary>
        public static String joinString(string a_delimiter, params string[] a_strings)
        {
            StringBuilder l_text = new StringBuilder();
            joinString(l_text, a_delimiter, a_strings);
            return l_text.ToString();
        }

        /// <summary>
        /// The delimiter goes before each appended item whenever the builder is already non-empty,
        /// text it held before the call included.
        /// </summary>
        public static void joinString(StringBuilder a_text, string a_delimiter, params string[] a_strings)
        {
            foreach (string l_str in a_strings)
            {
                if (!Library.isEmpty(l_str))
                {
                    if (a_text.Length > 0)
                    {
                        a_text.Append(a_delimiter);
                    }
                    a_text.Append(l_str);
                }
            }
        }
    }
}
