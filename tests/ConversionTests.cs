using System;
using System.Security.Cryptography;
using System.Text;
using lib.info;
using lib.util;
using Xunit;

namespace lib.tests
{
    public class ConversionTests
    {
        [Fact]
        public void byteArraysToNumbersAndBack()
        {
            Assert.Equal(513, Library.convertByteArrayToInt(new byte[] { 1, 2 }));
            Assert.Equal(2, Library.convertByteArrayToInt(new byte[] { 9, 2, 0, 9 }, 1, 2));
            Assert.Equal(258, Library.convertByteArrayToIntUsingBigEndian(new byte[] { 1, 2 }));
            Assert.Equal(uint.MaxValue, Library.convertByteArrayToUInt(new byte[] { 255, 255, 255, 255 }));
            Assert.Equal(0xFFFFFFFEu, Library.convertByteArrayToUintUsingBigEndian(new byte[] { 255, 255, 255, 254 }));
            Assert.Equal(0x0102030405L, Library.convertByteArrayToLong(new byte[] { 5, 4, 3, 2, 1 }));
            Assert.Equal(123456m, Library.convertByteArrayToDecimalUsingBCD(new byte[] { 0x12, 0x34, 0x56 }));

            Assert.Equal(new byte[] { 1, 2, 0 }, Library.convertNumberToByteArray(513, 3));
            Assert.Equal(new byte[] { 5, 4, 3, 2, 1 }, Library.convertDecimalToByteArray(4328719365m, 5));
            Assert.Throws<OverflowException>(() => Library.convertNumberToByteArray(65536, 2));
            Assert.Throws<OverflowException>(() => Library.convertDecimalToByteArray(65536m, 2));
        }

        [Fact]
        public void shortFormNumbers()
        {
            Assert.Equal("999", Library.toShortFormString(999m));
            Assert.Equal("1.5K", Library.toShortFormString(1500m));
            Assert.Equal("2.25M", Library.toShortFormString(2250000m));
            Assert.Equal("3B", Library.toShortFormString(3000000000m));

            Assert.Equal(1500m, Library.fromShortFormString("1.5k"));
            Assert.Equal(2250000m, Library.fromShortFormString("2.25M"));
            Assert.Equal(3000000000m, Library.fromShortFormString("3B"));
            Assert.Equal(12m, Library.fromShortFormString("12"));
            Assert.Equal(0m, Library.fromShortFormString(""));
            Assert.Equal(2000m, Library.toDecimalFromShortFormString("2K"));
            Assert.Equal(7m, Library.toDecimalFromShortFormString("7"));
            Assert.Equal(250m, Library.toDecimalFromShortFormString("250"));
        }

        [Fact]
        public void parseAndFormatObjects()
        {
            Assert.Equal(1234.5m, Library.parseObject("1,234.5", DataType.Number));
            Assert.Equal(new DateTime(2026, 12, 18, 10, 20, 30), Library.parseObject("2026-12-18 10:20:30", DataType.DateTime));
            Assert.Equal(true, Library.parseObject("True", DataType.Boolean));
            Assert.Equal("text", Library.parseObject("text", DataType.String));
            Assert.Null(Library.parseObject(null, DataType.Number));

            Assert.Equal("3.10", Library.formatObject(3.1m, "0.00"));
            Assert.Equal("2026/12", Library.formatObject(new DateTime(2026, 12, 1), "yyyy/MM"));
            Assert.Equal("7", Library.formatObject(7, "0.00"));
            Assert.Equal("", Library.formatObject(null, "0.00"));
        }

        [Fact]
        public void datesParseOrGiveMinValue()
        {
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), Library.toDateTime("2026-01-02 03:04:05"));
            Assert.Equal(new DateTime(2026, 1, 2), Library.toDateTime("02/01/2026", "dd/MM/yyyy"));
            Assert.Equal(DateTime.MinValue, Library.toDateTime("2026-01-02"));
            Assert.Equal(DateTime.MinValue, Library.toDateTime(DBNull.Value));

            Assert.True(Library.isValidDateTimeFormat("2026-01-02", "yyyy-MM-dd"));
            Assert.True(Library.isValidDateTimeFormat(DateTime.Now, "yyyy"));
            Assert.False(Library.isValidDateTimeFormat("2026-13-02", "yyyy-MM-dd"));
            Assert.False(Library.isValidDateTimeFormat(null, "yyyy-MM-dd"));
        }

        [Fact]
        public void padAndLeftStrings()
        {
            Assert.Equal("  ab", Library.padLeft("ab", 4));
            Assert.Equal("00ab", Library.padLeft("ab", 4, '0'));
            Assert.Equal("ab  ", Library.padRight("ab", 4));
            Assert.Equal("ab**", Library.padRight("ab", 4, '*'));
            Assert.Equal("abcd", Library.padLeft("abcdef", 4));
            Assert.Equal("    ", Library.padRight(null, 4));
            Assert.Equal("ab", Library.leftString("abc", 2));
            Assert.Null(Library.leftString(null, 2));
        }

        [Theory]
        [InlineData("10:00:00", "09:00:00-11:00:00", true)]
        [InlineData("11:00:01", "09:00:00-11:00:00", false)]
        [InlineData("23:30:00", "22:00:00-02:00:00", true)]
        [InlineData("01:00:00", "22:00:00-02:00:00", true)]
        [InlineData("12:00:00", "22:00:00-02:00:00", false)]
        [InlineData("12:00:00", "01:00:00-02:00:00, 11:00:00-13:00:00", true)]
        [InlineData("12:00:00", "", false)]
        public void timePeriods(string a_time, string a_periods, bool a_between)
        {
            Assert.Equal(a_between, Library.isBetweenTimePeriod(DateTime.Parse("2026-12-18 " + a_time), a_periods));
        }

        [Fact]
        public void encryptPasswordByHashMethod()
        {
            byte[] l_data = Encoding.UTF8.GetBytes("alice:secret");
            Assert.Equal(Convert.ToBase64String(SHA1.Create().ComputeHash(l_data)), Library.encryptPassword("SHA1", "alice", "secret"));
            Assert.Equal(Convert.ToBase64String(MD5.Create().ComputeHash(l_data)), Library.encryptPassword("MD5", "alice", "secret"));
            Assert.Equal("secret", Library.encryptPassword("", "alice", "secret"));
            Assert.Equal("Invalid Setting For HashAlgorithm", Assert.Throws<Exception>(() => Library.encryptPassword("SHA256", "alice", "secret")).Message);
        }

        [Fact]
        public void compareOperatorsAndJoin()
        {
            Assert.True(Library.compareOperator(">=", 2, 2));
            Assert.True(Library.compareOperator("<=", 1, 2));
            Assert.True(Library.compareOperator(">", 3, 2));
            Assert.True(Library.compareOperator("<", 1, 2));
            Assert.True(Library.compareOperator("=", 2, 2));
            Assert.False(Library.compareOperator(">", 2, 2));
            Assert.False(Library.compareOperator("<>", 1, 2));

            Assert.Equal("a, b", Library.joinString(", ", "a", null, " ", "b"));
            Assert.Equal("", Library.joinString(","));
        }
    }
}
