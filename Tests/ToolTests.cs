/*
 * Drives the editor's tool windows — find and replace, go to line, autocomplete, validation,
 * compare, conflicts, XML view, about — and checks that macros survive a save and reload. Each
 * tool is opened through the editor's private menu handlers, reusing Open, Field, Call and Modal
 * from EditorTests. Shown<T> finds a tool window once it is open.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using X3_Script_Editor;
using Xunit;
using static Tests.EditorTests;

namespace Tests
{
    /// <summary>
    /// The editor's tools, opened from its menus.
    /// </summary>
    public class ToolTests
    {
        /// <summary>
        /// Gives the first open form of type T, or null if none is open.
        /// </summary>
        static T Shown<T>() where T : Form
        {
            foreach (Form form in Application.OpenForms)
                if (form is T)
                    return (T)form;
            return null;
        }

        static void Click(Form form, string button)
        {
            Call(form, button);
        }

        [Fact]
        public void FindStepsAndReplaceAllReplacesEachOnce()
        {
            string dir;
            Editor editor = Open(out dir, "sample.xml", "helper.xml");
            editor.ScriptTabs.SelectedIndex = 0;
            ScriptingBox box = editor.EditBox;
            // ClickFind creates the find dialog and stores it in _findReplace, which is read back
            // from there.
            Call(editor, "ClickFind");
            FindReplace find = Field(editor, "_findReplace") as FindReplace;
            ((TextBox)Field(find, "textFind")).Text = "$limit";

            Click(find, "ClickFindNext");
            int first = box.SelectionStart;
            Click(find, "ClickFindNext");
            Assert.Equal("$limit", box.SelectedText);
            // The second search starts after the first match and selects the next "$limit".
            Assert.Equal(box.Text.IndexOf("$limit", first + 1), box.SelectionStart);

            // Replace All goes once through the whole text, whatever the last search left, and
            // down or up
            ((TextBox)Field(find, "textFind")).Text = "abc";
            ((TextBox)Field(find, "textReplace")).Text = "abcd";
            // The replacement contains the search text, so "abcd" in each place shows every match
            // was replaced exactly once. This holds for a position mid-text, 5, and in both
            // directions.
            foreach (bool up in new[] { false, true })
            {
                box.Text = "abc x abc y abc";
                find.Position = 5;
                ((CheckBox)Field(find, "checkSearchUp")).Checked = up;
                Call(find, "ChangeSearchOptions", Field(find, "checkSearchUp"));
                // The summary message box that Replace All shows is closed.
                Modal(() => Click(find, "ClickReplaceAll"), IsMessageBox, f => f.Close());
                Assert.Equal("abcd x abcd y abcd", box.Text);
            }
            ((CheckBox)Field(find, "checkSearchUp")).Checked = false;
            // The direction is set back to down for the searches that follow.
            Call(find, "ChangeSearchOptions", Field(find, "checkSearchUp"));

            // in all open scripts, each from its start
            ((RadioButton)Field(find, "radioCurrent")).Checked = false;
            ((RadioButton)Field(find, "radioAll")).Checked = true;
            Call(find, "ChangeSearchScope");
            box.Text = "abc x abc y abc";
            (editor.ScriptTabs.TabPages[1] as ScriptPage).EditBox.Text = "abc again abc";
            // In all scripts, the position left in the current text does not cut short the
            // replacing in either script.
            find.Position = 5;
            Modal(() => Click(find, "ClickReplaceAll"), IsMessageBox, f => f.Close());
            Assert.Equal("abcd x abcd y abcd", (editor.ScriptTabs.TabPages[0] as ScriptPage).EditBox.Text);
            Assert.Equal("abcd again abcd", (editor.ScriptTabs.TabPages[1] as ScriptPage).EditBox.Text);

            string said = null;
            ((TextBox)Field(find, "textFind")).Text = "nowhere";
            // A search with no match is reported in a message box.
            Modal(() => Click(find, "ClickFindNext"), IsMessageBox, f => { said = "shown"; f.Close(); });
            Assert.Equal("shown", said);
            editor.Dispose();
        }

        [Fact]
        public void GotoLineAndAutocomplete()
        {
            string dir;
            Editor editor = Open(out dir);
            ScriptingBox box = editor.EditBox;
            // Text of 8 characters with lines starting at 0, 3 and 7.
            box.Text = "ab\ncde\nf";

            // Line "2" goes to index 3. "abc" is not a number, so the caret stays at 3. Line "99"
            // is past the end and goes to index 8, the end of the text.
            foreach (string[] go in new[] { new[] { "2", "3" }, new[] { "abc", "3" }, new[] { "99", "8" } })
            {
                GotoLine line = new GotoLine(editor);
                ((TextBox)Field(line, "textLine")).Text = go[0];
                Call(line, "Goto");
                Assert.Equal(int.Parse(go[1]), box.SelectionStart);
            }

            box.Select(0, 0);
            Modal(() => Call(editor, "ClickAutoComplete", Field(editor, "menuAutoConstant")), f => f is AutoComplete, f =>
            {
                ListBox choices = (ListBox)Field(f, "choices");
                Assert.Contains("THIS", choices.Items.Cast<object>());
                Assert.Contains("PLAYERSHIP", choices.Items.Cast<object>());
                choices.SelectedItem = "PLAYERSHIP";
                Call(f, "clickAccept");
            });
            // With the caret at 0, the chosen constant is inserted in brackets before the existing
            // text.
            Assert.StartsWith("[PLAYERSHIP]ab", box.Text);
            editor.Dispose();
        }

        [Fact]
        public void ValidateCompareConflictsXmlAndAbout()
        {
            string dir;
            Editor editor = Open(out dir, "sample.xml", "helper.xml");

            Call(editor, "ClickValidate");
            Validater validater = Shown<Validater>();
            RichTextBox report = (RichTextBox)Field(validater, "rtfResults");
            Call(validater, "ClickValidateAll");
            // Validation runs while the window keeps handling messages. The test waits up to 200 ×
            // 50 ms, about ten seconds, for the report to replace "Validating...".
            for (int i = 0; i < 200 && report.Text.StartsWith("Validating..."); i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            Assert.Matches(@"Checking [^\n]*helper\.xml +Valid", report.Text);
            Assert.Matches(@"Checking [^\n]*sample\.xml +Valid", report.Text);

            editor.ScriptTabs.SelectedIndex = 0;
            Call(editor, "ClickCompare");
            Comparer comparer = Shown<Comparer>();
            ScriptingBox left = (ScriptingBox)Field(comparer, "editBox1");
            left.Select(left.GetFirstCharIndexFromLine(0), 1);
            // The compared script's first line is expected in red in the left box.
            Assert.Equal(System.Drawing.Color.FromArgb(255, 0, 0), left.SelectionColor);

            Call(editor, "ClickConflicts");
            TreeView tree = (TreeView)Field(Shown<ConflictViewer>(), "treeConflicts");
            string shown = "";
            // The tree is pages, then text ids, then the differing texts of each id. Both
            // spellings of the same entry must be listed.
            foreach (TreeNode page in tree.Nodes)
                foreach (TreeNode id in page.Nodes)
                    foreach (TreeNode text in id.Nodes)
                        shown += id.Text + ": " + text.Text + "\n";
            Assert.Contains("Space Fly", shown);
            Assert.Contains("Spacefly", shown);

            Call(editor, "ClickViewXML");
            XMLBox xml = null;
            // The XML viewer is found as a form whose only control is an XMLBox.
            foreach (Form form in Application.OpenForms)
                if (form.Controls.Count == 1 && form.Controls[0] is XMLBox)
                    xml = form.Controls[0] as XMLBox;
            Assert.Contains("<codearray>", xml.Text);

            string about = null;
            Modal(() => Call(editor, "ClickAbout"), f => f is About, f => { about = ((RichTextBox)Field(f, "rtfAbout")).Text; f.Close(); });
            // The About text includes the version built from Editor.Version1 and Version2.
            Assert.Contains("Version " + Editor.Version1 + "." + Editor.Version2, about);
            editor.Dispose();
        }

        [Fact]
        public void MacrosComeBackAfterDecompiling()
        {
            string dir;
            Editor editor = Open(out dir);
            ScriptPage page = editor.CurrentScript;
            page.ScriptName = "macro";
            // A for loop is written as one macro line, which the preprocessor expands before
            // compiling.
            page.EditBox.Text = "for $i = 0 to 5 inc 1\nwrite to player logbook $i\nend\nreturn null";
            string file = Path.Combine(dir, "macro.xml");
            Assert.True(editor.SaveScript(page, file), ((RichTextBox)Field(editor, "results")).Text);

            editor.LoadFiles(new[] { file });
            // Reloading the saved file gives the macro back as written, with its body indented.
            Assert.Equal("for $i = 0 to 5 inc 1\n write to player logbook $i\nend\nreturn null", editor.EditBox.Text.TrimEnd('\n'));

            // a malformed macro is listed as an error
            page = editor.CurrentScript;
            page.EditBox.Text = "dim $b\nreturn null";
            Assert.False(editor.SaveScript(page, file));
            Assert.Contains("Preprocessor error - malformed array declaration on line 1", ((RichTextBox)Field(editor, "results")).Text);
            editor.Dispose();
        }
    }
}
