using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using lib.data;
using lib.exception;
using lib.info;
using lib.remote;
using lib.security;
using lib.service;
using lib.util;
using Xunit;

namespace lib.tests
{
    public class RemotingTests : IDisposable
    {
        public RemotingTests()
        {
            ServerFixture.ensureStarted();
        }

        public void Dispose()
        {
            AppInfo.isRemotingDataCompressed = false;
            AppInfo.isRemotingDataEncrypted = false;
        }

        private static T service<T>(string a_name)
        {
            return (T)ObjectRepository.getServerService(a_name);
        }

        [Fact]
        public void namingServiceRegistersAndFinds()
        {
            INamingService l_naming = service<INamingService>(ServiceNames.NAMING);
            RemoteInfo l_info = new RemoteInfo();
            l_info.serviceName = "Extra";
            l_info.serviceClassName = "lib.proxy.Extra";
            l_naming.registerServiceInfo(l_info);

            Assert.Equal("lib.proxy.Extra", l_naming.getServiceInfo("Extra").serviceClassName);
            Assert.Equal("lib.proxy.DBEngine", ObjectRepository.getServerServiceInfo(ServiceNames.DB_ENGINE).serviceClassName);
        }

        [Fact]
        public void unknownServiceCannotBeFound()
        {
            Exception l_e = Assert.Throws<Exception>(() => ObjectRepository.getServerService("NoSuchService"));
            Assert.Equal("Service NoSuchService Cannot Be Found", l_e.Message);
        }

        [Fact]
        public void dbEngineSavesAndRetrievesCompressedAndEncrypted()
        {
            AppInfo.isRemotingDataCompressed = true;
            AppInfo.isRemotingDataEncrypted = true;
            ServerFixture.login("alice", "wonderland");
            IDBEngine l_db = service<IDBEngine>(ServiceNames.DB_ENGINE);

            DataTable l_table = new DataTable();
            l_table.Columns.Add("code", typeof(string));
            l_table.Columns.Add("qty", typeof(decimal));
            l_table.Rows.Add("A", 1m);
            l_table.Rows.Add("B", 2m);
            l_table.Rows.Add("C", 3m);
            Transaction l_tran = new Transaction();
            l_tran.addTable("stock", l_table);
            Assert.Equal(3, l_db.executeTransaction(l_tran));

            ParameterRow l_row = new ParameterRow();
            l_row.values["code"] = "B";
            Assert.Equal(2m, l_db.retrieveTable("stock", l_row).Rows[0]["qty"]);
            Assert.Equal(new[] { "C" }, codes(l_db.retrieveTable("stock", null, Library.lookupCondSqlParameterRow("qty > 2"))));
            Assert.Single(l_db.retrieveTable("stock", null, null, 1).Rows);
            Assert.Empty(l_db.retrieveTableSchema("stock").Rows);
            Assert.Equal(3, l_db.retrieveControlDataSet("stock", null).Tables[0].Rows.Count);

            // a retrieved table, changed and saved back
            DataTable l_saved = l_db.retrieveTable("stock", null);
            l_saved.Rows[0]["qty"] = 10m;
            l_saved.Rows[1].Delete();
            l_tran = new Transaction();
            l_tran.addTable("stock", l_saved.GetChanges());
            Assert.Equal(2, l_db.executeTransaction(l_tran));
            Assert.Equal(new[] { "A", "C" }, codes(l_db.retrieveTable("stock", null)));
            Assert.Equal(10m, l_db.retrieveTable("stock", null).Rows[0]["qty"]);
        }

        private static string[] codes(DataTable a_table)
        {
            return a_table.Rows.Cast<DataRow>().Select(l_r => (string)l_r["code"]).ToArray();
        }

        [Fact]
        public void loginAndPasswordFlow()
        {
            SecurityServiceLoginInfo l_info = ServerFixture.login("alice", "wonderland");
            ISecurityService l_security = service<ISecurityService>(ServiceNames.SECURITY);
            Assert.Equal("alice", l_security.getLoginSession("site", l_info.session.session_id).user);
            l_security.checkValidSession(AppInfo.CurrentSecuritySession);

            AppException l_short = Assert.Throws<AppException>(() => l_security.setPassword("policy", "alice", "abc"));
            Assert.Equal("Error.InvalidPassword", l_short.key);
            l_security.setPassword("policy", "alice", "looking-glass");
            try
            {
                AppException l_e = Assert.Throws<AppException>(() => ServerFixture.login("alice", "wonderland"));
                Assert.Equal("Error.InvalidLogin", l_e.key);
                Assert.Equal("alice", l_security.checkUserPassword("policy", "alice", "looking-glass").session.user);
            }
            finally
            {
                l_security.setPassword("policy", "alice", "wonderland");
            }

            l_security.logout();
            Assert.Throws<AppException>(() => l_security.checkValidSession(AppInfo.CurrentSecuritySession));
        }

        [Fact]
        public void emailAndFaxGoToTheOutbox()
        {
            Email l_email = new Email();
            l_email.to = "bob@example.com";
            l_email.subject = "subject-" + Guid.NewGuid();
            l_email.body = "hello";
            service<IEmailService>(ServiceNames.EMAIL).sendEmails(new ArrayList { l_email });
            Fax l_fax = new Fax();
            l_fax.to = "12345";
            l_fax.subject = "fax-" + Guid.NewGuid();
            service<IFaxService>(ServiceNames.FAX).send(l_fax);

            string l_outbox = string.Join("\n", Directory.GetFiles(Path.Combine(ServerFixture.directory, "outbox")).Select(File.ReadAllText));
            Assert.Contains("Subject: " + l_email.subject, l_outbox);
            Assert.Contains("Subject: " + l_fax.subject, l_outbox);
        }

        [Fact]
        public void reportServiceExportsAndKeepsFiles()
        {
            DataTable l_table = new DataTable();
            l_table.Columns.Add("name", typeof(string));
            l_table.Rows.Add("x");
            Transaction l_tran = new Transaction();
            l_tran.addTable("report.names", l_table);
            service<IDBEngine>(ServiceNames.DB_ENGINE).executeTransaction(l_tran);
            IReportService l_report = service<IReportService>(ServiceNames.REPORT);

            ReportParam l_param = new ReportParam();
            l_param.reportKey = "report.names";
            l_param.exportFormat = ReportParam.ExportFormat.csv;
            ReportData l_data = l_report.getReport(l_param);
            Assert.EndsWith(".csv", l_data.savedFileName);
            Assert.Equal(l_data.data, l_report.downloadFile("report", l_data.savedFileName));
            Assert.Contains("\"x\"", Encoding.UTF8.GetString(l_data.data));

            l_param.exportFormat = ReportParam.ExportFormat.datatable;
            Assert.Single(((DataTable)l_report.getReport("report.names", null, l_param).datasource).Rows);

            l_report.uploadFile(new byte[] { 1, 2, 3 }, "upload", "a.bin");
            Assert.Equal(new byte[] { 1, 2, 3 }, l_report.downloadFile("upload", "a.bin"));

            ParameterRow l_row = new ParameterRow();
            l_row.values["file"] = "a.dbf";
            Assert.Equal("use a.dbf", l_report.runFoxScript("use [file]", l_row));
        }

        [Fact]
        public void sequenceCountsPerKey()
        {
            ISeqGenerator l_seq = service<ISeqGenerator>(ServiceNames.SEQ_GENERATOR);
            string l_key = Guid.NewGuid().ToString();
            Assert.Equal(1m, l_seq.getNextKey(l_key));
            Assert.Equal(2m, l_seq.getNextKey(l_key));
            Assert.Equal(1m, l_seq.getNextKey(l_key + "other"));
        }

        [Fact]
        public void customServiceEchoesRequest()
        {
            new DemoCustomClient().callDemoServer();
            CustomRequest l_req = new CustomRequest();
            l_req.tranCode = "T1";
            l_req.requestData = new ArrayList { 1, "two" };
            CustomReply l_reply = service<ICustomService>(ServiceNames.CUSTOM).sendRequest(l_req);
            Assert.Equal("T1", l_reply.tranCode);
            Assert.Equal("two", ((ArrayList)l_reply.replyData)[1]);
        }
    }
}
