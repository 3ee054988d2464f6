/*
 * Unit tests for small helpers: round-robin pooling, parsing comma-separated name=value text,
 * picking a language from a names XML, compiling source code at runtime, reading system features
 * from a hashtable, naming report files and creating reports by class name. Each test builds its
 * own objects. The only shared state is AppInfo.CurrentDirectory, which the script-compiler tests
 * set to the temp path, where an error file is expected.
 */
using System;
using System.Collections;
using System.IO;
using DataDynamics.ActiveReports;
using lib.info;
using lib.util;
using Xunit;

namespace lib.tests
{
    /// <summary>
    /// An empty report subclass, so that UIActiveReport has a known class name to create.
    /// </summary>
    public class TestReport : ActiveReport
    {
    }

    public class SmallUtilityTests
    {
        [Fact]
        public void objectPoolHandsOutInTurn()
        {
            ObjectPool l_pool = new ObjectPool();
            // An empty pool returns null from both getters instead of waiting.
            Assert.Null(l_pool.getNextObjectWithoutWait());
            Assert.Null(l_pool.getRandomObjectWithoutWait());
            l_pool.addObject("a");
            // The null is not kept. The four calls below return a, b, c, a, so the list is [a, b,
            // c].
            l_pool.addObject(null);
            l_pool.addObject("b");
            l_pool.addObject("c");

            Assert.Equal(new object[] { "a", "b", "c", "a" }, new[] { l_pool.getNextObjectWithoutWait(), l_pool.getNextObjectWithoutWait(), l_pool.getNextObjectWithoutWait(), l_pool.getNextObjectWithoutWait() });
            // Changes the pool's list directly. Index 2 is "c", which leaves [a, b]. Handing out
            // continues with "b" and then wraps to "a".
            l_pool.getObjects().RemoveAt(2);
            Assert.Equal("b", l_pool.getNextObjectWithoutWait());
            Assert.Equal("a", l_pool.getNextObjectWithoutWait());
            Assert.Contains(l_pool.getRandomObjectWithoutWait(), new object[] { "a", "b" });
        }

        [Fact]
        public void nameValuePairsParseMergeAndWrite()
        {
            // Later duplicates win, so a is 4. "bad" has no '=' and "b=2=3" has two, and both are
            // dropped.
            NameValuePairs l_pairs = new NameValuePairs("a=1,bad,b=2=3,c=3,a=4");
            Assert.Equal("4", l_pairs["a"]);
            Assert.Null(l_pairs["b"]);
            Assert.Null(l_pairs["bad"]);

            // The second argument sets ';' as the separator. Merging overwrites c, and the key
            // written as D is found under d.
            l_pairs.mergeValues(new NameValuePairs("c=9;D=5", ';'));
            Assert.Equal("9", l_pairs["c"]);
            Assert.Equal("5", l_pairs["d"]);

            // ToString writes the default comma form, and parsing it again gives the same values.
            // The entries are a, c and d, so there are three.
            NameValuePairs l_back = new NameValuePairs(l_pairs.ToString());
            Assert.Equal("4", l_back["a"]);
            Assert.Equal("9", l_back["c"]);
            Assert.Equal("5", l_back["d"]);
            Assert.Equal(3, l_pairs.ToString().Split(',').Length);
        }

        [Fact]
        public void namesGiveTheLanguageOrTheDefault()
        {
            Names l_names = new Names();
            l_names.eng = "Apple";
            l_names.big5 = "Big5 Apple";
            string l_xml = l_names.toXml();

            // Only eng and big5 were set. gb, an unknown language, a null language and text that
            // is not valid XML all fall back to the given default and do not throw.
            Assert.Equal("Apple", Names.getName(l_xml, "eng", "default"));
            Assert.Equal("Big5 Apple", Names.getName(l_xml, "big5", "default"));
            Assert.Equal("default", Names.getName(l_xml, "gb", "default"));
            Assert.Equal("default", Names.getName(l_xml, "fr", "default"));
            Assert.Equal("default", Names.getName(l_xml, null, "default"));
            Assert.Equal("default", Names.getName("<not xml", "eng", "default"));
        }

        [Fact]
        public void scriptCompilerMakesTheClass()
        {
            AppInfo.CurrentDirectory = Path.GetTempPath();
            // The class is looked up by its full name in the compiled source. Its ToString proves
            // the code actually ran.
            object l_obj = ScriptCompiler.createInstance("Demo.Adder",
                "namespace Demo { public class Adder { public override string ToString() { return (1 + 2).ToString(); } } }");
            Assert.Equal("3", l_obj.ToString());
        }

        [Fact]
        public void scriptCompilerErrorsThrow()
        {
            AppInfo.CurrentDirectory = Path.GetTempPath();
            Exception l_syntax = Assert.Throws<Exception>(() => ScriptCompiler.createInstance("Demo.Broken", "namespace Demo { public class Broken { int x = ; } }"));
            Assert.StartsWith("Error Compiling Expression: \n", l_syntax.Message);
            Assert.True(File.Exists(Path.Combine(Path.GetTempPath(), "ScriptCompilerError.cs")));

            // The source compiles, but it does not contain the requested class, which gives a
            // different message.
            Exception l_unknown = Assert.Throws<Exception>(() => ScriptCompiler.createInstance("Demo.Other", "namespace Demo { public class Some { } }"));
            Assert.Equal("class Demo.Other does not exists in compiled assembly", l_unknown.Message);
        }

        [Fact]
        public void systemFeatureDefaultsAndSetValues()
        {
            // With an empty table every format has its default, and the short date-time format
            // equals the full one. PdfReporting is false and SMTP is null.
            SystemFeature l_default = new SystemFeature(new Hashtable());
            Assert.Equal("dd-MMM-yyyy", l_default.FormatReportDate);
            Assert.Equal("HH:mm:ss", l_default.FormatReportTime);
            Assert.Equal("dd-MMM-yyyy HH:mm:ss", l_default.FormatReportDateTime);
            Assert.Equal("dd-MMM-yyyy HH:mm:ss", l_default.FormatReportDateTimeShort);
            Assert.False(l_default.PdfReporting);
            Assert.Null(l_default.SMTP);

            Hashtable l_data = new Hashtable();
            l_data["FormatReportDate"] = "yyyy/MM/dd";
            l_data["FormatReportDateTimeShort"] = "dd/MM HH:mm";
            // Flags are read from the strings "Y" and "N".
            l_data["PdfReporting"] = "Y";
            l_data["IsSingleUserLogin"] = "N";
            l_data["SMTP"] = "mail.local";
            SystemFeature l_set = new SystemFeature(l_data);
            Assert.Equal("yyyy/MM/dd", l_set.FormatReportDate);
            Assert.Equal("dd/MM HH:mm", l_set.FormatReportDateTimeShort);
            Assert.True(l_set.PdfReporting);
            Assert.False(l_set.IsSingleUserLogin);
            Assert.Equal("mail.local", l_set.SMTP);
        }

        [Theory]
        [InlineData(ReportParam.ExportFormat.pdf, ".pdf")]
        [InlineData(ReportParam.ExportFormat.xls, ".xls")]
        [InlineData(ReportParam.ExportFormat.doc, ".doc")]
        [InlineData(ReportParam.ExportFormat.html, ".html")]
        [InlineData(ReportParam.ExportFormat.csv, ".csv")]
        [InlineData(ReportParam.ExportFormat.txt, ".txt")]
        [InlineData(ReportParam.ExportFormat.defaultFormat, ".rpt")]
        public void reportNameFollowsTheExportFormat(ReportParam.ExportFormat a_format, string a_ext)
        {
            ReportParam l_param = new ReportParam();
            l_param.reportKey = "sales";
            l_param.exportFormat = a_format;
            string l_name = l_param.newReportName();
            // The name is the key, an underscore, 14 digits and the extension. defaultFormat gives
            // ".rpt", and the backslash makes the dot literal in the pattern.
            Assert.Matches("^sales_[0-9]{14}\\" + a_ext + "$", l_name);
        }

        [Fact]
        public void activeReportIsMadeByClassName()
        {
            // A class name creates that type, no name gives a plain ActiveReport, and an unknown
            // name throws this exact message.
            Assert.IsType<TestReport>(new UIActiveReport(typeof(TestReport).FullName).activeReport);
            Assert.IsType<ActiveReport>(new UIActiveReport().activeReport);
            Assert.Equal("class No.Such.Report cannot be found", Assert.Throws<Exception>(() => new UIActiveReport("No.Such.Report")).Message);
        }
    }
}
