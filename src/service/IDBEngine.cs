/*
 * Contract for the database service. It covers transactions, keyed table and schema retrieval with
 * parameter rows, server dates and sequence GUIDs, control data sets and validation rules,
 * lookups, report criteria, cache removal and backup.
 */
using System;
using System.Data;
using lib.info;
using lib.data;

namespace lib.service
{
  public interface IDBEngine
  {
    #region DB Engine

    int executeTransaction(Transaction a_tran);
    DataTable retrieveTable(string a_key, ParameterRow a_row);
    DataTable retrieveTable(string a_key, ParameterRow a_row, SqlParameterRow a_sql_param);
    /// <summary>
    /// The overloads build on one another: they add SQL parameters and then a row limit,
    /// a_max_record, to the same keyed query.
    /// </summary>
    DataTable retrieveTable(string a_key, ParameterRow a_row, SqlParameterRow a_sql_param, int a_max_record);
    DataTable retrieveTableSchema(string a_key);
    DataTable retrieveTableSchema(string a_key, SqlParameterRow a_sql_param);
    DateTime getSysDate();
    DateTime getSysDateTime();
    string newSeqGuid();
    #endregion

    #region Web control methods
    DataSet initControlDataSet(string a_control_key);
    DataSet retrieveControlDataSet(string a_control_key, ParameterRow a_row);
    string getControlValidationRule(string a_control_key);
    #endregion

    #region Lookup methods
    DataTable retrieveLookupTable(string a_lookup_key, ParameterRow a_row, SqlParameterRow a_sql_param);
    DataTable retrieveLookupTableSchema( string a_lookup_key, SqlParameterRow a_sql_param);

    #endregion

    #region Report related methods
    ReportCriteria retrieveReportCriteria(string a_report_key, string a_lang);
    #endregion
    
    #region Client specific methods
    DataTable retrieveControlMasterInfo(string a_control_key);
    /// <summary>
    /// Takes the same SQL key and parameter row as retrieveTable, so a caller can name the exact
    /// query result whose cache entry should go.
    /// </summary>
    void removeTableCache(string a_sql_key, ParameterRow a_row);
    void backupDb();
    #endregion
  }
}
