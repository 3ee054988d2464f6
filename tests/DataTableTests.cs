using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using lib.exception;
using lib.info;
using lib.util;
using Xunit;

namespace lib.tests
{
    public class DataTableTests
    {
        private static DataTable newTable()
        {
            DataTable l_table = new DataTable("item");
            l_table.Columns.Add("id", typeof(string)).Caption = "Item Id";
            l_table.Columns.Add("name", typeof(string)).Caption = "Item Name";
            l_table.Columns.Add("qty", typeof(decimal));
            l_table.Columns.Add("sys_user", typeof(string));
            l_table.Columns.Add("sys_updtime", typeof(DateTime));
            return l_table;
        }

        [Fact]
        public void checkRowMandatoryNamesTheCaption()
        {
            DataRow l_row = newTable().Rows.Add("A1", " ", 1m);
            AppException l_e = Assert.Throws<AppException>(() => Library.checkRowMandatory(l_row, "id, name"));
            Assert.Equal("Error.NullValue", l_e.key);
            Assert.Equal(new[] { "Item Name" }, l_e.parameters);
            Assert.Contains("item.nothing", Assert.Throws<Exception>(() => Library.checkRowMandatory(l_row, "nothing")).Message);
            Library.checkRowMandatory(l_row, "id,qty");
        }

        [Fact]
        public void checkRowValueByRegex()
        {
            DataTable l_table = newTable();
            DataRow l_row = l_table.Rows.Add("A1", "bolt", 1m);
            Library.checkRowValueByRegex(l_row, "id", "^[A-Z][0-9]$");
            Library.checkRowValueByRegex(l_row, "sys_user", "^x$");

            l_row["id"] = "a-1";
            AppException l_e = Assert.Throws<AppException>(() => Library.checkRowValueByRegex(l_row, "id", "^[A-Z][0-9]$"));
            Assert.Equal("Error.InvalidValue", l_e.key);
            Assert.Equal(new[] { "Item Id" }, l_e.parameters);
            Assert.Throws<Exception>(() => Library.checkRowValueByRegex(l_row, "qty", "."));
            Assert.Throws<Exception>(() => Library.checkRowValueByRegex(l_row, "nothing", "."));
        }

        [Fact]
        public void copyDataRowTakesListsAndSkipsReadOnly()
        {
            DataTable l_src = newTable();
            DataRow l_from = l_src.Rows.Add("A1", "bolt", 5m, "u1");
            DataTable l_dest_table = newTable();
            l_dest_table.Columns["qty"].ReadOnly = true;

            DataRow l_all = l_dest_table.NewRow();
            Library.copyDataRow(l_from, l_all);
            Assert.Equal("bolt", l_all["name"]);
            Assert.Equal(DBNull.Value, l_all["qty"]);

            DataRow l_some = l_dest_table.NewRow();
            Library.copyDataRow(l_from, l_some, "ID, Name, sys_user", "sys_user");
            Assert.Equal("A1", l_some["id"]);
            Assert.Equal("bolt", l_some["name"]);
            Assert.Equal(DBNull.Value, l_some["sys_user"]);

            Hashtable l_dict = new Hashtable();
            Library.copyDataRow(l_from, l_dict);
            Assert.Equal(5m, l_dict["qty"]);
        }

        private static string[] ids(DataTable a_table)
        {
            return a_table.Select().Select(l_r => (string)l_r["id"]).ToArray();
        }

        [Fact]
        public void removeAndRetainRowsByKeyColumns()
        {
            DataTable l_src = newTable();
            l_src.Rows.Add("A", "1");
            l_src.Rows.Add("B", "2");
            l_src.Rows.Add("C", "3");
            l_src.AcceptChanges();
            DataTable l_dest = newTable();
            l_dest.Rows.Add("B", "2");
            l_dest.Rows.Add("C", "9");

            DataTable l_removed = l_src.Copy();
            Library.removeDataRow(l_removed, l_dest, "id,name");
            Assert.Equal(new[] { "A", "C" }, ids(l_removed));
            DataTable l_orders = new DataTable("order");
            l_orders.Columns.Add("order_id", typeof(string));
            l_orders.Rows.Add("A");
            // a second call on the same source passes over the row the first one deleted
            Library.removeDataRow(l_removed, l_orders, "id", "order_id");
            Assert.Equal(new[] { "C" }, ids(l_removed));
            DataTable l_retained = l_src.Copy();
            Library.retainDataRow(l_retained, l_orders, "id", "order_id");
            Assert.Equal(new[] { "A" }, ids(l_retained));

            Library.retainDataRow(l_src, l_dest, "id");
            Assert.Equal(new[] { "B", "C" }, ids(l_src));
        }

        [Fact]
        public void systemColumnsAndGuidsGoToChangedRows()
        {
            DataTable l_table = newTable();
            DataRow l_old = l_table.Rows.Add("A");
            DataRow l_changed = l_table.Rows.Add("B");
            l_table.AcceptChanges();
            l_changed["name"] = "x";
            DataRow l_new = l_table.Rows.Add(null, "new");
            DateTime l_time = new DateTime(2026, 1, 2, 3, 4, 5);

            Library.setSysColumnValues(l_table, "tester", l_time);
            Library.setGUIDColumn(l_table, "id");

            Assert.Equal(DBNull.Value, l_old["sys_user"]);
            Assert.Equal("tester", l_changed["sys_user"]);
            Assert.Equal(l_time, l_new["sys_updtime"]);
            Assert.Equal("B", l_changed["id"]);
            Guid l_guid;
            Assert.True(Guid.TryParse((string)l_new["id"], out l_guid));
        }

        [Fact]
        public void onlyEditedRowsHaveChangedValues()
        {
            DataTable l_table = newTable();
            DataRow l_row = l_table.Rows.Add("A", "bolt");
            l_table.AcceptChanges();
            Assert.False(Library.isDataRowValueChanged(l_row));
            l_row["name"] = "nut";
            Assert.True(Library.isDataRowValueChanged(l_row));
        }

        [Fact]
        public void readOnlyTableRefusesChanges()
        {
            DataTable l_table = newTable();
            DataRow l_row = l_table.Rows.Add("A");
            Library.setDataTableReadOnly(l_table);
            Assert.Throws<Exception>(() => l_row["name"] = "x");
            Assert.Throws<Exception>(() => l_table.Rows.Add("B"));
            Assert.Throws<Exception>(() => l_row.Delete());
        }

        [Fact]
        public void exportCsvQuotesTextAndFormatsDates()
        {
            DataTable l_table = newTable();
            l_table.Rows.Add("A", "bolt", 2.5m, null, new DateTime(2026, 3, 4));
            l_table.Rows.Add("B", "nut", 1m, null, new DateTime(2026, 3, 4, 13, 14, 15));
            l_table.Rows.Add("C", "washer", 3m, null, null);
            l_table.Rows.Add("6\" D", "bolt", 4m, null, null);

            string l_csv = Encoding.UTF8.GetString(Library.exportCsv(l_table, Encoding.UTF8, new[] { "id", "qty", "missing", "sys_updtime" })).TrimStart('\uFEFF');
            Assert.Equal("\"id\",\"qty\",\"sys_updtime\"\r\n\"A\",2.5,2026-03-04\r\n\"B\",1,2026-03-04 13:14:15\r\n\"C\",3,\r\n\"6\"\" D\",4,\r\n", l_csv.Replace(Environment.NewLine, "\r\n"));
        }

        [Fact]
        public void vfpXmlWrapsRowsAsParam()
        {
            DataTable l_table = newTable();
            l_table.Rows.Add("A", "bolt");
            string l_xml = Library.toVFPXml(l_table);
            Assert.StartsWith("<VFPData>", l_xml);
            Assert.Contains("<param>", l_xml);
            Assert.Contains("<name>bolt</name>", l_xml);
        }

        [Fact]
        public void settingFilesAreReadAndKeyed()
        {
            DataTable l_table = newTable();
            l_table.Rows.Add("A", "first");
            l_table.Rows.Add("A", "second");
            l_table.Rows.Add("B", "third");
            string l_dir = Path.Combine(Path.GetTempPath(), "lib.tests.settings." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(l_dir);
            l_table.WriteXml(Path.Combine(l_dir, "Items.xml"), XmlWriteMode.WriteSchema);
            AppInfo.DirectorySystemData = l_dir + Path.DirectorySeparatorChar;

            DataTable l_read = Library.getDataTableFromSettingFile("Items");
            Assert.Equal(3, l_read.Rows.Count);
            Assert.Equal(typeof(decimal), l_read.Columns["qty"].DataType);

            Assert.Equal("second", ((DataRow)Library.getFileSetting(l_read, "id")["A"])["name"]);
            Assert.Equal(2, ((IList)Library.getFileSettingList(l_read, "id")["A"]).Count);
            IDictionary l_tables = Library.getFileSettingDataTable(l_read, "id");
            Assert.Equal(2, ((DataTable)l_tables["A"]).Rows.Count);
            Assert.Equal("third", ((DataTable)l_tables["B"]).Rows[0]["name"]);
            Assert.Empty(Library.getFileSettingDataTable(null, "id"));
        }
    }
}
