using System;
using System.Text;
using System.Collections;

using lib.util;

namespace lib.info
{
	/// <summary>
	/// Summary description for SearchTable.
	/// </summary>
	public class SearchTable
	{
		public void clearAllRows(){
			lock(this) {
				allRows.Clear();
				foreach(Index t_idx in allIndexes.Values){
					t_idx.clearAllRows();
				}
			}
		}

		// *** data row address ***
		private string[] keyColumns = null;

		public int getRowCount(){
			return allRows.Count;
		}
		// *** row address structure ***
		private IDictionary allRows = new Hashtable();
		// *** index structure ***
		private IDictionary allIndexes = new Hashtable();

		/// <summary>
		/// a_key_field: row address structure
		/// "host_name,service_name"
		/// separated by ","
		/// </summary>
		/// <param name="a_key_fields"></param>
		public SearchTable(String a_key_fields) {
			this.keyColumns = a_key_fields.Split(',');
			for (int i = 0; i < keyColumns.Length; i++){
				keyColumns[i] = keyColumns[i].Trim();
			}
		}

		private void debugOut(Object a_msg, params Object[] a_param ){
			lib.util.Library.debugOut(this, a_msg, a_param);
		}
		public void displayInternal(){
			foreach(Row t_row in allRows.Values){
				debugOut("row = " + t_row.rowId);
			}
			foreach(Index t_idx in allIndexes.Values){
				t_idx.displayInternal();
			}
		}

		/// <summary>
		/// a_keys - row address information
		/// "METRO","BB1"
		/// in the same sequence as a_key_field of the construct
		/// </summary>
		/// <param name="a_keys"></param>
		public void addRow(Object a_data, params String[] a_keys){
			lock(this) {
				Row t_row = new Row();
				t_row.data = a_data;
				for (int i = 0; i < keyColumns.Length; i++){
					String t_keyCol = keyColumns[i];
					t_row[t_keyCol] = a_keys[i];
				}
				this.allRows[t_row.rowId] = t_row;
				// need to be updated
				foreach(Index t_index in this.allIndexes.Values){
					t_index.updateIndex(t_row);
				}
			}
		}

		public void createIndex(String a_index_name, String a_index_fields){
			lock(this) {
				Index t_index = new Index(a_index_name, this.allRows, a_index_fields);
				this.allIndexes[a_index_name] = t_index;
			}
		}

		private static Row[] NO_ROWS = new Row[0] ;
		public Row[] getAllRows(){
			lock(this){
				Row[] t_rows = new Row[this.allRows.Count];
				this.allRows.Values.CopyTo(t_rows, 0);
				return t_rows;
			}
		}

		/// <summary>
		/// note that 'a_field_value' must be set in the correct sequence
		/// </summary>
		/// <param name="a_index_name"></param>
		/// <param name="a_field_value"></param>
		/// <returns></returns>
		public Row[] getIndexedRows(String a_index_name, params String[] a_field_value){
			Index t_index = this.allIndexes[a_index_name] as Index;
			if ( t_index == null) {
				throw new Exception("Index '" + a_index_name + "' cannot be found");
			}
			Hashtable t_indexedRows = t_index.getIndexedRows(a_field_value);
			if (t_indexedRows == null){
				// return empty rather than null, since this handling is more tolerable
				return NO_ROWS;
			}
			lock(t_indexedRows){
				Row[] t_rows = new Row[t_indexedRows.Count];
				t_indexedRows.Values.CopyTo(t_rows, 0);
				return t_rows;
			}
		}
		/// <summary>
		/// note that 'a_field_value' must be set in the correct sequence
		/// </summary>
		/// <param name="a_index_name"></param>
		/// <param name="a_field_value"></param>
		/// <returns></returns>
		public int removeIndexedRows(String a_index_name, params String[] a_field_value){
			lock(this){
				Index t_index = this.allIndexes[a_index_name] as Index;
				if ( t_index == null) {
					throw new Exception("Index '" + a_index_name + "' cannot be found");
				}
				Hashtable t_indexedRows = t_index.getIndexedRows(a_field_value);
				t_index.removeIndexedRows(a_field_value);
				if (t_indexedRows != null){
					foreach(Row t_row in t_indexedRows.Values){
						foreach(Index t_otherIdx in this.allIndexes.Values){
							if ( t_otherIdx.name != a_index_name){
								t_otherIdx.removeIndex(t_row);
							}
						}
						this.allRows.Remove(t_row.rowId);
					}
					return t_indexedRows.Values.Count;
				}
				return 0;
			}
		}

		public class Index{
			private const string FIELD_DELIMITER = "@";
			/// <summary>
			/// note that here contains the actual values of the indexed field
			/// separated by "@"
			/// 
			/// e.g. METRO@WAC@QAC@ for hostname - servicename - name of QAC
			/// </summary>
			private IDictionary indexRows = new Hashtable();
			private string _name;
			public string name{
				get{
					return this._name;
				}
			}

			public void clearAllRows(){
				this.indexRows.Clear();
			}

			/// <summary>
			/// key will be like
			/// bb1@PortalApp@ANY
			/// or
			/// bb1@PortalApp@
			/// </summary>
			/// <param name="a_row"></param>
			/// <returns></returns>
			public void updateIndex(Row a_row){
				string t_key = getIndexKey(a_row);
				Hashtable t_indexedRows = this.createIndexedRows(t_key);
				lock(t_indexedRows){
					t_indexedRows[a_row.rowId] = a_row;
				}
			}
			/// <summary>
			/// key will be like
			/// bb1@PortalApp@ANY
			/// or
			/// bb1@PortalApp@
			/// </summary>
			/// <param name="a_row"></param>
			/// <returns></returns>
			public void removeIndex(Row a_row){
				string t_key = getIndexKey(a_row);
				Hashtable t_indexedRows = this.createIndexedRows(t_key);
				if (t_indexedRows != null){
					lock(t_indexedRows){
						t_indexedRows.Remove(a_row.rowId);
						if (t_indexedRows.Count == 0){
							this.indexRows.Remove(t_key);
						}
					}
				}
			}

			private void debugOut(Object a_msg, params Object[] a_param ){
				lib.util.Library.debugOut(this, a_msg, a_param);
			}
			public void displayInternal(){
				foreach(String t_key in indexRows.Keys){
					Hashtable t_indexedRows = (Hashtable) indexRows[t_key];
					foreach(Row t_row in t_indexedRows.Values){
						debugOut(this.name + ":key = " + t_key + ":row=" + t_row.rowId);
					}
				}
			}

			private String[] indexColumns = null;
			public Index(String a_index_name, IDictionary a_all_rows, String a_index_fields){
				this._name = a_index_name;
				this.indexColumns = a_index_fields.Split(',');
				for (int i = 0; i < indexColumns.Length; i++){
					indexColumns[i] = indexColumns[i].Trim();
				}
				foreach(Row t_row in a_all_rows.Values){
					this.updateIndex(t_row);
				}
			}
			private string getIndexKey(Row a_row){
				StringBuilder t_sb = new StringBuilder();
				for (int i = 0; i < indexColumns.Length; i++){
					t_sb.Append(a_row[indexColumns[i]]).Append(FIELD_DELIMITER);
				}
				return t_sb.ToString();
			}
			private string getIndexKey(params String[] a_field_value){
				StringBuilder t_sb = new StringBuilder();
				for (int i = 0; i < a_field_value.Length; i++){
					t_sb.Append(a_field_value[i]).Append(FIELD_DELIMITER);
				}
				return t_sb.ToString();
			}
			public Hashtable getIndexedRows(params String[] a_field_value){
				return indexRows[getIndexKey(a_field_value)] as Hashtable;
			}
			public void removeIndexedRows(params String[] a_field_value){
				indexRows.Remove(getIndexKey(a_field_value));
			}
			private Hashtable createIndexedRows(string a_index_key){
				lock(indexRows){
					Hashtable t_indexedRows = indexRows[a_index_key] as Hashtable;
					if (t_indexedRows == null){
						t_indexedRows = new Hashtable();
						indexRows[a_index_key] = t_indexedRows;
					}
					return t_indexedRows;
				}
			}
		}

		/// <summary>
		/// internal structure for row address
		/// </summary>
		[Serializable]
		public class Row {
			private string _rowId = lib.util.Library.newGuid();
			public string rowId{
				get{
					return this._rowId;
				}
			}
			private IDictionary keyFields = new Hashtable();
			public string this[string a_field] {
				get{
					return (string) this.keyFields[a_field];
				}
				set{
					this.keyFields[a_field] = value;
				}
			}
			public Object data = null;
		}

	}
}
