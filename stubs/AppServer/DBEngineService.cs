/*
 * Stand-in for the application server's DB engine: no database, an in-memory DataSet with one table
 * per SQL key. executeTransaction applies the changed rows of each table under its key; the
 * retrieve calls filter the stored rows by the ParameterRow's values and the "lookup_cond" SQL
 * parameter.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;

using lib.data;
using lib.info;
using lib.proxy;
using lib.service;

namespace AppServer
{
    public class DBEngineService : IDBEngine
    {
        private DataSet db = new DataSet("AppServer");

        public int executeTransaction(Transaction a_tran)
        {
            lock (db)
            {
                int l_count = 0;
                foreach (DictionaryEntry l_entry in a_tran.tables)
                {
                    string l_key = (string)l_entry.Key;
                    DataTable l_src = (DataTable)l_entry.Value;
                    DataTable l_table = db.Tables[l_key];
                    if (l_table == null)
                    {
                        l_table = l_src.Clone();
                        l_table.TableName = l_key;
                        db.Tables.Add(l_table);
                    }
                    foreach (DataRow l_row in l_src.Rows)
                    {
                        if (l_row.RowState == DataRowState.Added)
                        {
                            l_table.Rows.Add(l_row.ItemArray);
                            l_count++;
                        }
                        else if (l_row.RowState == DataRowState.Modified || l_row.RowState == DataRowState.Deleted)
                        {
                            DataRow l_target = findRow(l_table, l_row);
                            if (l_target == null)
                            {
                                throw new Exception("row of " + l_key + " to change cannot be found");
                            }
                            if (l_row.RowState == DataRowState.Deleted)
                            {
                                l_target.Delete();
                            }
                            else
                            {
                                l_target.ItemArray = l_row.ItemArray;
                            }
                            l_count++;
                        }
                    }
                    l_table.AcceptChanges();
                }
                return l_count;
            }
        }

        private static DataRow findRow(DataTable a_table, DataRow a_row)
        {
            foreach (DataRow l_row in a_table.Rows)
            {
                bool l_same = true;
                foreach (DataColumn l_col in a_row.Table.Columns)
                {
                    l_same = l_same && Object.Equals(l_row[l_col.ColumnName], a_row[l_col.ColumnName, DataRowVersion.Original]);
                }
                if (l_same)
                {
                    return l_row;
                }
            }
            return null;
        }

        private DataTable storedTable(string a_key)
        {
            DataTable l_table = db.Tables[a_key];
            if (l_table == null)
            {
                l_table = new DataTable(a_key);
            }
            return l_table;
        }

        public DataTable retrieveTable(string a_key, ParameterRow a_row)
        {
            return retrieveTable(a_key, a_row, null, 0);
        }

        public DataTable retrieveTable(string a_key, ParameterRow a_row, SqlParameterRow a_sql_param)
        {
            return retrieveTable(a_key, a_row, a_sql_param, 0);
        }

        public DataTable retrieveTable(string a_key, ParameterRow a_row, SqlParameterRow a_sql_param, int a_max_record)
        {
            lock (db)
            {
                DataTable l_table = storedTable(a_key);
                DataTable l_result = l_table.Clone();
                string l_cond = a_sql_param == null ? null : (string)a_sql_param.sqlReplaceParameters["lookup_cond"];
                foreach (DataRow l_row in l_table.Select(l_cond))
                {
                    if (a_max_record > 0 && l_result.Rows.Count >= a_max_record)
                    {
                        break;
                    }
                    if (isMatched(l_row, a_row))
                    {
                        l_result.ImportRow(l_row);
                    }
                }
                return l_result;
            }
        }

        private static bool isMatched(DataRow a_row, ParameterRow a_param)
        {
            if (a_param != null)
            {
                foreach (DictionaryEntry l_entry in a_param.values)
                {
                    string l_col = (string)l_entry.Key;
                    if (!a_row.Table.Columns.Contains(l_col) || !Object.Equals(a_row[l_col], Convert.ChangeType(l_entry.Value, a_row.Table.Columns[l_col].DataType)))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public DataTable retrieveTableSchema(string a_key)
        {
            lock (db)
            {
                return storedTable(a_key).Clone();
            }
        }

        public DataTable retrieveTableSchema(string a_key, SqlParameterRow a_sql_param)
        {
            return retrieveTableSchema(a_key);
        }

        public DateTime getSysDate()
        {
            return DateTime.Today;
        }

        public DateTime getSysDateTime()
        {
            return DateTime.Now;
        }

        public string newSeqGuid()
        {
            return Guid.NewGuid().ToString();
        }

        public DataSet initControlDataSet(string a_control_key)
        {
            DataSet l_ds = new DataSet();
            l_ds.Tables.Add(retrieveTableSchema(a_control_key));
            return l_ds;
        }

        public DataSet retrieveControlDataSet(string a_control_key, ParameterRow a_row)
        {
            DataSet l_ds = new DataSet();
            l_ds.Tables.Add(retrieveTable(a_control_key, a_row));
            return l_ds;
        }

        /// <summary>
        /// the "validation_rule" of the first row stored under the control key
        /// </summary>
        public string getControlValidationRule(string a_control_key)
        {
            DataTable l_table = retrieveTable(a_control_key, null);
            if (l_table.Rows.Count == 0 || !l_table.Columns.Contains("validation_rule"))
            {
                return null;
            }
            return l_table.Rows[0]["validation_rule"].ToString();
        }

        public DataTable retrieveLookupTable(string a_lookup_key, ParameterRow a_row, SqlParameterRow a_sql_param)
        {
            return retrieveTable(a_lookup_key, a_row, a_sql_param, 0);
        }

        public DataTable retrieveLookupTableSchema(string a_lookup_key, SqlParameterRow a_sql_param)
        {
            return retrieveTableSchema(a_lookup_key);
        }

        /// <summary>
        /// the criteria stored under the report key, and the sort stored under the report key + ".sort"
        /// </summary>
        public ReportCriteria retrieveReportCriteria(string a_report_key, string a_lang)
        {
            ReportCriteria l_criteria = new ReportCriteria();
            l_criteria.reportParam = retrieveTable(a_report_key, null);
            l_criteria.reportSort = retrieveTable(a_report_key + ".sort", null);
            return l_criteria;
        }

        public DataTable retrieveControlMasterInfo(string a_control_key)
        {
            return retrieveTable(a_control_key, null);
        }

        public void removeTableCache(string a_sql_key, ParameterRow a_row)
        {
            AppServer.log("removeTableCache " + a_sql_key);
        }

        public void backupDb()
        {
            string l_file = Path.Combine(AppServer.folder("backup"), "db-" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".xml");
            lock (db)
            {
                db.WriteXml(l_file, XmlWriteMode.WriteSchema);
            }
            AppServer.log("backupDb written to " + l_file);
        }
    }

    public class SecureDBEngine : DBEngineProxy, ISecureService
    {
        private DBEngineService impl = AppServer.dbEngine;

        public override void backupDb_0(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.backupDb(); return null; });
        }

        public override void removeTableCache_2(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => { impl.removeTableCache((string)p[1], (ParameterRow)p[2]); return null; });
        }

        public override void retrieveControlMasterInfo_1(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.retrieveControlMasterInfo((string)p[1]));
        }

        public override void retrieveReportCriteria_2(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.retrieveReportCriteria((string)p[1], (string)p[2]));
        }

        public override void retrieveLookupTableSchema_2(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.retrieveLookupTableSchema((string)p[1], (SqlParameterRow)p[2]));
        }

        public override void retrieveLookupTable_3(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.retrieveLookupTable((string)p[1], (ParameterRow)p[2], (SqlParameterRow)p[3]));
        }

        public override void getControlValidationRule_1(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.getControlValidationRule((string)p[1]));
        }

        public override void retrieveControlDataSet_2(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.retrieveControlDataSet((string)p[1], (ParameterRow)p[2]));
        }

        public override void initControlDataSet_1(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.initControlDataSet((string)p[1]));
        }

        public override void newSeqGuid_0(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.newSeqGuid());
        }

        public override void getSysDateTime_0(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.getSysDateTime());
        }

        public override void getSysDate_0(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.getSysDate());
        }

        public override void retrieveTableSchema_2(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.retrieveTableSchema((string)p[1], (SqlParameterRow)p[2]));
        }

        public override void retrieveTableSchema_1(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.retrieveTableSchema((string)p[1]));
        }

        public override void retrieveTable_4(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.retrieveTable((string)p[1], (ParameterRow)p[2], (SqlParameterRow)p[3], (int)p[4]));
        }

        public override void retrieveTable_3(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.retrieveTable((string)p[1], (ParameterRow)p[2], (SqlParameterRow)p[3]));
        }

        public override void retrieveTable_2(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.retrieveTable((string)p[1], (ParameterRow)p[2]));
        }

        public override void executeTransaction_1(byte[] a_data, out byte[] a_return_data)
        {
            AppServer.call(a_data, out a_return_data, p => impl.executeTransaction((Transaction)p[1]));
        }
    }
}
