/*
 * Tests the XML helpers in Library and the code that relies on them. Objects are serialized to
 * strings and files and read back. ObjectRepository looks up service hosts from a
 * ServiceHostConfig.xml file in AppInfo.DirectorySystemSetup and falls back to the AppInfo
 * remoting defaults. Library.logConsole writes log lines to dated files and deletes old ones. Each
 * test works in its own new temporary directory, so tests do not share files.
 */
using System;
using System.IO;
using System.Threading;
using lib.info;
using lib.service;
using lib.util;
using Xunit;

namespace lib.tests
{
    public class XmlFileTests
    {
        private static string newDirectory()
        {
            // A GUID in the name gives each call a separate directory. Nothing here deletes it
            // afterwards.
            string l_dir = Path.Combine(Path.GetTempPath(), "lib.tests.files." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(l_dir);
            return l_dir;
        }

        private static HostInfo newHost(string a_name, string a_server, int a_port)
        {
            HostInfo l_host = new HostInfo();
            l_host.name = a_name;
            l_host.serverName = a_server;
            l_host.servicePort = a_port;
            return l_host;
        }

        [Fact]
        public void objectsRoundTripThroughXmlAndFiles()
        {
            string l_xml = Library.toXml(newHost("h1", "server1", 9000));
            HostInfo l_back = (HostInfo)Library.readObjectFromXml(l_xml, typeof(HostInfo), null);
            Assert.Equal("server1", l_back.serverName);
            Assert.Equal(9000, l_back.servicePort);
            HostInfo l_default = new HostInfo();
            // Malformed XML is expected to return the supplied default object itself rather than
            // throw.
            Assert.Same(l_default, Library.readObjectFromXml("<broken", typeof(HostInfo), l_default));
            // Assert.Throws requires exactly System.Exception, not a subclass, when no target type
            // is given.
            Assert.Throws<Exception>(() => Library.readObjectFromXml(l_xml, null, null));

            string l_file = Path.Combine(newDirectory(), "hosts.xml");
            Library.writeXmlFile(l_file, new[] { newHost("a", "sa", 1), newHost("b", "sb", 2) });
            // The whole array is written as one document and read back as HostInfo[]. The second
            // element keeps its server name.
            HostInfo[] l_hosts = (HostInfo[])Library.readObjectFromXmlFile(l_file, typeof(HostInfo[]));
            Assert.Equal("sb", l_hosts[1].serverName);
        }

        [Fact]
        public void serviceHostConfigNamesServersElseAppInfoDefaults()
        {
            string l_dir = newDirectory();
            string l_setup = AppInfo.DirectorySystemSetup;
            // DirectorySystemSetup is static and shared by every test, so it is restored in the
            // finally block.
            AppInfo.DirectorySystemSetup = l_dir;
            try
            {
                Library.writeXmlFile(Path.Combine(l_dir, "ServiceHostConfig.xml"), new[] { newHost("branch", "branch-server", 9100), newHost("noport", "np-server", 0) });
                // initServiceHost reads the host list again from the file in the setup directory,
                // so it must run after the file is written.
                ObjectRepository.initServiceHost();

                Assert.Equal("branch-server", ObjectRepository.findServerHostInfo("branch").serverName);
                Assert.Null(ObjectRepository.findServerHostInfo(""));
                Assert.Equal("branch-server", ObjectRepository.getServerHostName("branch"));
                Assert.Equal(9100, ObjectRepository.getServerPort("branch"));
                // The "noport" host has port 0, so the default remoting port is returned. An
                // unknown name falls back to both defaults.
                Assert.Equal(AppInfo.PortRemoting, ObjectRepository.getServerPort("noport"));
                Assert.Equal(AppInfo.HostRemoting, ObjectRepository.getServerHostName("unknown"));
                Assert.Equal(AppInfo.PortRemoting, ObjectRepository.getServerPort("unknown"));

                File.Delete(Path.Combine(l_dir, "ServiceHostConfig.xml"));
                // When the file is gone, the new init clears the earlier entries, so "branch"
                // falls back to the default host.
                ObjectRepository.initServiceHost();
                Assert.Null(ObjectRepository.findServerHostInfo("branch"));
                Assert.Equal(AppInfo.HostRemoting, ObjectRepository.getServerHostName("branch"));
            }
            finally
            {
                AppInfo.DirectorySystemSetup = l_setup;
            }
        }

        [Fact]
        public void logConsoleSendsLinesToTheFileAndDropsOldOnes()
        {
            string l_dir = newDirectory();
            // The names are the prefix, a yyyyMMdd date and ".000000.log". Keeping 3 days should
            // delete the 5-day-old "app" file. It should keep yesterday's file and any file with
            // another prefix.
            string l_old = Path.Combine(l_dir, "app" + DateTime.Today.AddDays(-5).ToString("yyyyMMdd") + ".000000.log");
            string l_recent = Path.Combine(l_dir, "app" + DateTime.Today.AddDays(-1).ToString("yyyyMMdd") + ".000000.log");
            string l_other = Path.Combine(l_dir, "other" + DateTime.Today.AddDays(-5).ToString("yyyyMMdd") + ".000000.log");
            File.WriteAllText(l_old, "");
            File.WriteAllText(l_recent, "");
            File.WriteAllText(l_other, "");
            TextWriter l_console = Console.Out;
            try
            {
                Library.logConsole(l_dir, "app", 3);
                Library.debugOut("LogTest", "debug line");
                Library.logMessage("LogTest", "message {0}", 42);
                Library.errHandle("LogTest", new Exception("outer", new Exception("inner cause")));

                Assert.False(File.Exists(l_old));
                Assert.True(File.Exists(l_recent));
                Assert.True(File.Exists(l_other));
                string l_log = waitForLog(l_dir, l_recent, "inner cause");
                Assert.Contains("LogTest=debug line", l_log);
                Assert.Contains("LogTest=message 42", l_log);
                Assert.Contains("outer", l_log);
            }
            finally
            {
                // Console output is pointed back at an auto-flushing writer on standard output, so
                // later output does not go into this test's log.
                StreamWriter l_out = new StreamWriter(Console.OpenStandardOutput());
                l_out.AutoFlush = true;
                Console.SetOut(l_out);
            }
        }

        /// <summary>
        /// Checks every 50 ms, up to 100 times (about 5 seconds), until the text contains a_last.
        /// It skips the file that existed before and returns the text of the last "app" log it
        /// read.
        /// </summary>
        private static string waitForLog(string a_dir, string a_recent, string a_last)
        {
            string l_text = "";
            for (int l_i = 0; l_i < 100 && !l_text.Contains(a_last); l_i++)
            {
                Thread.Sleep(50);
                foreach (string l_file in Directory.GetFiles(a_dir, "app*.log"))
                {
                    if (l_file != a_recent)
                    {
                        // The file is opened with FileShare.ReadWrite so it can be read while the
                        // logger may still have it open for writing.
                        using (StreamReader l_reader = new StreamReader(new FileStream(l_file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                        {
                            l_text = l_reader.ReadToEnd();
                        }
                    }
                }
            }
            return l_text;
        }
    }
}
