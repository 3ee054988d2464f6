/*
 * Tests the WinForms helpers in Library on small control trees built in memory. They cover lookup
 * by Tag through nested panels, bulk enabling, hiding and context menus by tag, tab order from
 * control positions, searching up the parent chain by type, and converting key combinations to
 * text and back.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using lib.util;
using Xunit;

namespace lib.tests
{
    public class WinFormsTests
    {
        /// <summary>
        /// The form subclass checks that findParentControl matches a parent whose type derives from
        /// the requested type, not only the exact type.
        /// </summary>
        private class EditForm : Form
        {
        }

        [Fact]
        public void controlsFoundByTagAreSet()
        {
            Panel l_panel = new Panel();
            TextBox l_edit1 = new TextBox();
            l_edit1.Tag = "Edit";
            Panel l_inner = new Panel();
            TextBox l_edit2 = new TextBox();
            l_edit2.Tag = "Edit";
            Button l_search = new Button();
            l_search.Tag = "Search";
            l_inner.Controls.Add(l_edit2);
            l_panel.Controls.Add(l_edit1);
            l_panel.Controls.Add(l_inner);
            l_panel.Controls.Add(l_search);

            // l_edit2 sits inside l_inner, so the search must go into child panels. The expected
            // order puts l_edit1 before the nested box.
            IList l_found = Library.findControlsByTag(l_panel, "Edit");
            Assert.Equal(new Control[] { l_edit1, l_edit2 }, l_found);
            // A null tag matches every control, including the root. That gives 5: l_panel,
            // l_edit1, l_inner, l_edit2 and l_search.
            Assert.Equal(5, Library.findControlsByTag(l_panel, null).Count);

            Library.setControlsEnabled(l_panel, "Edit", false);
            Library.setControlsVisible(l_panel, "Search", false);
            ContextMenu l_menu = new ContextMenu();
            Library.setControlsContextMenu(l_panel, "Edit", l_menu);
            Assert.False(l_edit1.Enabled);
            Assert.False(l_edit2.Enabled);
            // Each setter changes only the controls whose tag matches, so the Search button stays
            // enabled and gets no context menu.
            Assert.True(l_search.Enabled);
            Assert.False(l_search.Visible);
            Assert.Same(l_menu, l_edit2.ContextMenu);
            Assert.Null(l_search.ContextMenu);
        }

        [Fact]
        public void tabOrderFollowsRowsThenColumns()
        {
            Panel l_panel = new Panel();
            Button l_bottom = new Button();
            l_bottom.Location = new Point(0, 50);
            Button l_top_right = new Button();
            l_top_right.Location = new Point(100, 10);
            Button l_top_left = new Button();
            l_top_left.Location = new Point(5, 10);
            l_panel.Controls.AddRange(new Control[] { l_bottom, l_top_right, l_top_left });

            // Controls are ordered by row and then by column. (5,10) comes before (100,10), which
            // comes before (0,50), even though they were added in a different order.
            Library.resetControlTabOrder(l_panel);

            Assert.Equal(new[] { 0, 1, 2 }, new[] { l_top_left.TabIndex, l_top_right.TabIndex, l_bottom.TabIndex });
        }

        [Fact]
        public void parentControlOfASubclassType()
        {
            EditForm l_form = new EditForm();
            Panel l_panel = new Panel();
            Button l_button = new Button();
            l_panel.Controls.Add(l_button);
            l_form.Controls.Add(l_panel);

            Assert.Same(l_form, Library.findParentControl(l_button, typeof(Form)));
            Assert.Null(Library.findParentControl(l_button, typeof(TreeView)));
        }

        [Fact]
        public void keysToTextAndBack()
        {
            // The text follows the Keys flags form, with the key first and then the modifier. Text
            // that is not a key name maps back to Keys.None.
            Assert.Equal("A, Control", Library.keyCodeToText(Keys.Control | Keys.A));
            Assert.Equal(Keys.Control | Keys.A, Library.keyTextToCode("A, Control"));
            Assert.Equal(Keys.F5, Library.keyTextToCode("F5"));
            Assert.Equal(Keys.None, Library.keyTextToCode("not a key"));
        }
    }
}
