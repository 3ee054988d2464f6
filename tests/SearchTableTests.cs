using System;
using System.Linq;
using System.Threading;
using lib.info;
using Xunit;

namespace lib.tests
{
    public class SearchTableTests
    {
        private static string[] data(SearchTable.Row[] a_rows)
        {
            return a_rows.Select(l_r => (string)l_r.data).OrderBy(l_s => l_s).ToArray();
        }

        [Fact]
        public void rowsAreFoundThroughIndexesMadeBeforeAndAfter()
        {
            SearchTable l_table = new SearchTable("host, service");
            l_table.createIndex("byHost", "host");
            l_table.addRow("r1", "h1", "s1");
            l_table.addRow("r2", "h1", "s2");
            l_table.addRow("r3", "h2", "s1");
            l_table.createIndex("byService", "service");
            l_table.createIndex("byBoth", "host,service");

            Assert.Equal(new[] { "r1", "r2" }, data(l_table.getIndexedRows("byHost", "h1")));
            Assert.Equal(new[] { "r1", "r3" }, data(l_table.getIndexedRows("byService", "s1")));
            Assert.Equal(new[] { "r3" }, data(l_table.getIndexedRows("byBoth", "h2", "s1")));
            Assert.Empty(l_table.getIndexedRows("byHost", "h9"));
            Assert.Equal(3, l_table.getRowCount());
        }

        [Fact]
        public void removeIndexedRowsAlsoLeavesTheOtherIndexes()
        {
            SearchTable l_table = new SearchTable("host,service");
            l_table.createIndex("byHost", "host");
            l_table.createIndex("byService", "service");
            l_table.addRow("r1", "h1", "s1");
            l_table.addRow("r2", "h1", "s2");
            l_table.addRow("r3", "h2", "s1");

            Assert.Equal(2, l_table.removeIndexedRows("byHost", "h1"));
            Assert.Equal(0, l_table.removeIndexedRows("byHost", "h1"));

            Assert.Equal(new[] { "r3" }, data(l_table.getIndexedRows("byService", "s1")));
            Assert.Empty(l_table.getIndexedRows("byService", "s2"));
            Assert.Equal(new[] { "r3" }, data(l_table.getAllRows()));
        }

        [Fact]
        public void allRowsAreReadWhileRowsAreAdded()
        {
            SearchTable l_table = new SearchTable("host");
            Thread l_adder = new Thread(() =>
            {
                for (int l_i = 0; l_i < 20000; l_i++)
                {
                    l_table.addRow("r" + l_i, "h" + l_i);
                }
            });
            l_adder.Start();
            // bounded, as the reads may keep the adder waiting for the lock
            for (int l_i = 0; l_i < 20000 && l_adder.IsAlive; l_i++)
            {
                l_table.getAllRows();
            }
            l_adder.Join();
            Assert.Equal(20000, l_table.getAllRows().Length);
        }

        [Fact]
        public void clearAllRowsEmptiesRowsAndIndexes()
        {
            SearchTable l_table = new SearchTable("host");
            l_table.createIndex("byHost", "host");
            l_table.addRow("r1", "h1");
            l_table.clearAllRows();
            Assert.Equal(0, l_table.getRowCount());
            Assert.Empty(l_table.getIndexedRows("byHost", "h1"));
        }

        [Fact]
        public void unknownIndexThrows()
        {
            SearchTable l_table = new SearchTable("host");
            Assert.Equal("Index 'none' cannot be found", Assert.Throws<Exception>(() => l_table.getIndexedRows("none", "x")).Message);
            Assert.Throws<Exception>(() => l_table.removeIndexedRows("none", "x"));
        }
    }
}
