using System;
using System.Collections;
using lib.exception;
using lib.info;
using lib.util;
using Xunit;

namespace lib.tests
{
    public class TestMessages : Hashtable
    {
        public TestMessages()
        {
            this["Error.NullValue"] = "{0} is required";
            this["Label.Name"] = "Customer Name";
            this["Greeting"] = "Hello {0} and {1}";
        }
    }

    public class MessageTests
    {
        [Fact]
        public void messagesComeFromTheLanguagesClass()
        {
            Library.setMsgClassName("cls", typeof(TestMessages).FullName);

            Assert.Equal("Hello Customer Name and Bob", Library.msg("cls", "Greeting", "[Label.Name]", "Bob"));
            Assert.Equal("Customer Name is required", Library.findMsg("cls", "Error.NullValue", "=Label.Name"));
            Assert.Null(Library.findMsg("cls", "No.Such.Key"));
            Assert.Equal("=No.Such.Key", Library.msg("cls", "No.Such.Key"));
        }

        [Fact]
        public void addedItemsAreFoundAndTemplatesFilled()
        {
            Library.addMsgResItem(new MsgResItem("add", "Title", "Order"));
            Library.addMsgResItem(new MsgResItem("add", "Line", "line\\nbreak"));

            Assert.Equal("Order of [Other]: Order", Library.getLocalizedString("add", "[Title] of [Other]: [Title]"));
            Assert.Equal("line" + Environment.NewLine + "break", Library.getLocalizedString("add", "=Line"));
            Assert.Equal("", Library.getLocalizedString("add", null));
        }

        [Fact]
        public void appExceptionIsLocalizedWithInnerMessages()
        {
            Library.setMsgClassName("exc", typeof(TestMessages).FullName);
            Exception l_e = new Exception("outer", new AppException("Error.NullValue", new string[] { "[Label.Name]" }));

            Assert.Equal("outer" + Environment.NewLine + "Customer Name is required",
                Library.getLocalizedExceptionMessage("exc", l_e));
        }

        [Fact]
        public void appExceptionKeepsKeyWhenSerialized()
        {
            Library.setMsgClassName("ser", typeof(TestMessages).FullName);
            AppException l_e = (AppException)Library.cloneObject(new AppException("Greeting", new string[] { "A", "B" }));
            Assert.Equal("Hello A and B", l_e.getLocalizedExceptionMessage("ser"));
        }
    }
}
