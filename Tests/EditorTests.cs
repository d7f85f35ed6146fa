/*
 * Drives the editor's main window on copies of the sample game's scripts. Settings go through the
 * shared Configuration, and private fields and handlers are reached by reflection. Open prepares
 * that configuration and a scratch folder, then shows the Editor. Field and Call reach into forms.
 * Modal lets a test act on a dialog while the call that showed it is still blocked in the dialog's
 * loop. The tests cover highlighting, saving with arguments, error marking, asking before closing,
 * tab handling, dialogs giving input back to the window, and reloading data when the language or
 * game changes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using X3_Script_Editor;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The editor's main window on the sample game, as a user works with it.
    /// </summary>
    public class EditorTests
    {
        /// <summary>
        /// An editor set to the sample game's X3TC folder, opened on copies of its scripts.
        /// </summary>
        internal static Editor Open(out string dir, params string[] scripts)
        {
            // Every setting is written to the one Configuration shared by all tests, so each test
            // that calls Open starts from these values whatever an earlier test left.
            // CheckForScriptChanges is off here and is switched on only where a test wants the
            // change prompt.
            dir = TestGame.NewFolder();
            Configuration.Get().Settings["X3TCDirectory"] = TestGame.GameDir;
            Configuration.Get().Settings["X3TCScriptsDirectory"] = dir;
            Configuration.Get().Settings["Game"] = "X3TC";
            Configuration.Get().Settings["Language"] = "44";
            Configuration.Get().Settings["CheckForScriptChanges"] = "False";
            foreach (string flag in new[] { "MakeBackups", "AutoIncrementVersion", "PostProcess", "IndentComments", "NoEmptyTabs" })
                Configuration.Get().Settings[flag] = "True";
            // Each named script is copied from the sample game into the scratch folder, and the
            // editor opens the copies rather than the originals.
            string[] files = new string[scripts.Length];
            for (int i = 0; i < scripts.Length; i++)
            {
                files[i] = Path.Combine(dir, scripts[i]);
                File.Copy(Path.Combine(TestGame.GameDir, "Scripts", scripts[i]), files[i]);
            }
            // helper.xml is copied in every case, overwriting the copy made above if helper.xml
            // was also listed.
            File.Copy(Path.Combine(TestGame.GameDir, "Scripts", "helper.xml"), Path.Combine(dir, "helper.xml"), true);
            Editor editor = new Editor(files);
            editor.Show();
            // Lets the newly shown window handle its pending messages before the test reads or
            // changes it.
            Application.DoEvents();
            return editor;
        }

        internal static object Field(object form, string name)
        {
            // Reads a private instance field by name. A wrong name makes GetField return null, and
            // GetValue then throws a NullReferenceException.
            return form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        internal static void Call(object form, string method, object sender = null)
        {
            // Invokes a private handler with (sender, EventArgs.Empty). The method must take
            // exactly those two parameters, or Invoke throws.
            form.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { sender, EventArgs.Empty });
        }

        /// <summary>
        /// Runs an action that shows a modal form, and acts on that form once it is up.
        /// </summary>
        internal static void Modal(Action open, Func<Form, bool> isIt, Action<Form> act)
        {
            // A Windows Forms timer ticks on the UI thread, so it keeps running inside the message
            // loop of the modal dialog that open() shows. Every 50 ms it looks for a visible form
            // matching isIt.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                    if (form.Visible && isIt(form))
                    {
                        // The timer stops before act runs, so act runs at most once. act must
                        // close the dialog or make it return, or open() never comes back.
                        timer.Stop();
                        act(form);
                        return;
                    }
            };
            timer.Start();
            open();
            // If no matching form ever appears, the timer runs until open() returns and is then
            // disposed.
            timer.Dispose();
        }

        internal static bool IsMessageBox(Form form)
        {
            // Matched by type name, because the message box form is not a type these tests can
            // name.
            return form.GetType().Name.Contains("MessageBox");
        }

        [Fact]
        public void OpensAScriptHighlightedWithLineNumbersThatFollow()
        {
            string dir;
            Editor editor = Open(out dir, "sample.xml");
            ScriptPage page = editor.CurrentScript;

            Assert.True(editor.XData.Initialised);
            Assert.Equal("sample", page.ScriptName);
            // The opened script is shown indented one space per block level.
            Assert.Contains("while $i < $limit\n inc $i =\n if $i == 3\n  continue", page.EditBox.Text);
            page.EditBox.Select(page.EditBox.Text.IndexOf("$limit"), 1);
            // Variables such as $limit are coloured pure green.
            Assert.Equal(System.Drawing.Color.FromArgb(0, 255, 0), page.EditBox.SelectionColor);

            page.EditBox.Text = string.Join("\n", new string[200]).Replace("\0", "") + page.EditBox.Text;
            page.EditBox.Select(page.EditBox.GetFirstCharIndexFromLine(150), 0);
            page.EditBox.ScrollToCaret();
            Application.DoEvents();
            Assert.True(page.EditBox.GetScrollBarPosition().y > 100);
            // The line-number box must scroll to the same position as the text.
            Assert.Equal(page.EditBox.GetScrollBarPosition().y, page.LineNumbers.GetScrollBarPosition().y);
            editor.Dispose();
        }

        [Fact]
        public void SaveCompilesTheEditedTextWithItsArgument()
        {
            string dir;
            Editor editor = Open(out dir, "sample.xml");
            ScriptPage page = editor.CurrentScript;
            page.EditBox.Text = page.EditBox.Text.Replace("write to player logbook 'in the sub'", "write to player logbook 'edited'");
            string edited = page.EditBox.Text;

            // The argument is added through the dialog's own fields and "add" handler, without
            // showing it.
            ArgumentEditor arguments = new ArgumentEditor(editor);
            ((TextBox)Field(arguments, "textName")).Text = "speed";
            ((TextBox)Field(arguments, "textDesc")).Text = "how fast";
            ((ComboBox)Field(arguments, "comboType")).Text = "Var/Number";
            Call(arguments, "add");
            string file = Path.Combine(dir, "sample.xml");
            // Open turned on MakeBackups and AutoIncrementVersion, so this save is expected to
            // leave a .bak file and raise the version to 4, as checked below.
            Assert.True(editor.SaveScript(page, file));

            // shown again as after opening: indented and coloured
            Assert.Equal(edited, page.EditBox.Text);
            page.EditBox.Select(edited.IndexOf("$limit"), 1);
            Assert.Equal(System.Drawing.Color.FromArgb(0, 255, 0), page.EditBox.SelectionColor);
            Assert.True(File.Exists(file + ".bak"));
            Script saved = new Decompiler(editor.XData).decompile(file, GameMode.X3TC);
            Assert.Equal("4", saved.ScriptVersion);
            // The new argument follows the script's existing one, at index 1.
            Assert.Equal("speed", (saved.Arguments[1] as ScriptArgument).Name);
            Assert.Contains("write to player logbook 'edited'", saved.outputToText().Cast<string>());
            // The editor's argument list shows the new argument as "name (type) - description".
            Assert.Contains("speed (Var/Number) - how fast", ((ListBox)Field(editor, "listArguments")).Items[1].ToString());
            editor.Dispose();
        }

        [Fact]
        public void ErrorsAreListedAndTheirLinesRed()
        {
            string dir;
            Editor editor = Open(out dir, "sample.xml");
            ScriptPage page = editor.CurrentScript;
            page.EditBox.Text = "$a = 1\nwiat 100 ms\nreturn $a";

            // A failed compile returns false and writes no file.
            Assert.False(editor.SaveScript(page, Path.Combine(dir, "broken.xml")));

            // The results box numbers lines from 1, as the edit box shows them.
            Assert.Contains("Error on line 2: Unknown word in expression: wiat", ((RichTextBox)Field(editor, "results")).Text);
            // GetFirstCharIndexFromLine counts from 0, so index 1 is the second line, the one
            // holding "wiat". It is marked pure red.
            page.EditBox.Select(page.EditBox.GetFirstCharIndexFromLine(1), 1);
            Assert.Equal(System.Drawing.Color.FromArgb(255, 0, 0), page.EditBox.SelectionColor);
            Assert.False(File.Exists(Path.Combine(dir, "broken.xml")));
            editor.Dispose();
        }

        [Fact]
        public void AsksForTheGameFolderFirst()
        {
            // With an empty X3TC folder, the constructor shows the Options dialog modally before
            // finishing. Modal fills in the folder and clicks OK.
            Configuration.Get().Settings["Game"] = "X3TC";
            Configuration.Get().Settings["X3TCDirectory"] = "";
            Editor editor = null;
            Modal(() => editor = new Editor(new string[0]), f => f is Options, f =>
            {
                ((TextBox)Field(f, "textX3TCDirectory")).Text = TestGame.GameDir;
                Call(f, "clickOK");
            });

            Assert.Equal(TestGame.GameDir, editor.X3TCDirectory);
            Assert.True(editor.XData.Initialised);
            // The scripts folder is set from the game folder with "\Scripts" added.
            Assert.Equal(TestGame.GameDir + "\\Scripts", Configuration.Get().Settings["X3TCScriptsDirectory"]);
            editor.Dispose();
        }

        [Fact]
        public void UnsavedOrChangedScriptsAsk()
        {
            string dir;
            Editor editor = Open(out dir, "sample.xml");
            ScriptPage page = editor.CurrentScript;
            // The appended comment marks the page as unsaved.
            page.EditBox.AppendText("\n* more");
            bool asked = false;
            // Closing the message box without choosing an answer keeps the script open, so
            // CloseScript returns false and the tab stays.
            Modal(() => Assert.False(editor.CloseScript(page)), IsMessageBox, f => { asked = true; f.Close(); });
            Assert.True(asked);
            Assert.Equal(1, editor.ScriptTabs.TabCount);

            editor.CheckForScriptChanges = true;
            // Moving the file's write time a minute ahead makes CheckFiles treat it as changed on
            // disk and ask the user.
            File.SetLastWriteTime(page.FileName, DateTime.Now.AddMinutes(1));
            asked = false;
            Modal(() => Call(editor, "CheckFiles"), IsMessageBox, f => { asked = true; f.Close(); });
            Assert.True(asked);
            page.Unsaved = false;
            editor.Dispose();
        }

        /// <summary>
        /// Closing the first tab shows the one after it; closing the last one while its text has
        /// the focus leaves a new script.
        /// </summary>
        [Fact]
        public void ClosingTabsLeavesOneShown()
        {
            string dir;
            Editor editor = Open(out dir, "sample.xml", "helper.xml");
            // The first of the two tabs is selected, so closing it must bring up the second.
            editor.ScriptTabs.SelectedIndex = 0;
            try
            {
                Assert.True(editor.CloseScript(editor.CurrentScript));
                ScriptPage page = editor.CurrentScript;
                Assert.Equal("helper", page.ScriptName);
                Assert.True(page.Visible);

                // Giving the edit box focus first is the case where closing the last tab must
                // still leave a script shown.
                editor.ActiveControl = page.EditBox;
                Assert.True(editor.CloseScript(page));
                Assert.Equal(1, editor.ScriptTabs.TabCount);
                Assert.Equal("new script", editor.CurrentScript.ScriptName);
            }
            finally
            {
                editor.Dispose();
            }
        }

        [Fact]
        public void TheWindowTakesInputAgainAfterItsDialogsClose()
        {
            string dir;
            Editor editor = Open(out dir, "sample.xml");
            ListBox arguments = (ListBox)Field(editor, "listArguments");
            // After each dialog closes, the main window must be enabled again.
            Modal(() => Call(editor, "ClickAddArgument"), f => f is ArgumentEditor, f =>
            {
                ((TextBox)Field(f, "textName")).Text = "speed";
                ((ComboBox)Field(f, "comboType")).Text = "Var/Number";
                Call(f, "add");
            });
            Assert.True(editor.Enabled);

            arguments.SelectedIndex = 1;
            // Unsaved is cleared first, so the assertion below shows that editing an argument
            // marks the script unsaved.
            editor.CurrentScript.Unsaved = false;
            Modal(() => Call(editor, "EditArgument"), f => f is ArgumentEditor, f =>
            {
                ((TextBox)Field(f, "textName")).Text = "pace";
                Call(f, "add");
            });
            Assert.True(editor.Enabled);
            Assert.True(editor.CurrentScript.Unsaved);
            // The argument is renamed in place and stays at index 1.
            Assert.Equal("pace", (arguments.Items[1] as ScriptArgument).Name);

            // Both ways out of the autocomplete dialog must give input back to the window.
            foreach (string button in new[] { "clickAccept", "clickCancel" })
            {
                Modal(() => Call(editor, "ClickAutoComplete", Field(editor, "menuAutoConstant")), f => f is AutoComplete, f => Call(f, button));
                Assert.True(editor.Enabled, button);
            }
            editor.Dispose();
        }

        [Fact]
        public void OpenedInTheShownWindowColouredAndEnterAddsALine()
        {
            string dir;
            Editor editor = Open(out dir, "helper.xml");
            File.Copy(Path.Combine(TestGame.GameDir, "Scripts", "sample.xml"), Path.Combine(dir, "sample.xml"));
            // The second script is loaded into a window that is already shown, which must still
            // highlight it.
            editor.LoadFiles(new[] { Path.Combine(dir, "sample.xml") });
            ScriptingBox box = editor.EditBox;
            foreach (string word in new[] { "while", "$limit" })
            {
                box.Select(box.Text.IndexOf(word), 1);
                // Keywords such as while are white, variables green.
                Assert.Equal(word == "while" ? System.Drawing.Color.FromArgb(255, 255, 255) : System.Drawing.Color.FromArgb(0, 255, 0), box.SelectionColor);
            }

            int lines = box.Lines.Length;
            // The caret is put at the end of the text, ignoring trailing newlines.
            box.Select(box.Text.TrimEnd('\n').Length, 0);
            // A WM_CHAR message carrying a carriage return, passed straight to RichTextBox.WndProc
            // as a typed Enter would be.
            Message enter = Message.Create(box.Handle, 0x0102, (IntPtr)'\r', IntPtr.Zero);
            typeof(RichTextBox).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { enter });
            Assert.Equal(lines + 1, box.Lines.Length);
            editor.Dispose();
        }

        [Fact]
        public void SettingsLanguageAndGameReloadTheData()
        {
            string dir;
            // With no scripts given, the editor starts on an empty "new script".
            Editor editor = Open(out dir);
            XData english = editor.XData;
            Assert.Equal("new script", editor.CurrentScript.ScriptName);

            editor.ChangeLanguage(editor.Lang49, EventArgs.Empty);
            // If loading failed, the results box text is shown as the failure message.
            Assert.True(editor.XData.Initialised, ((RichTextBox)Field(editor, "results")).Text);
            // After switching to language 49, ware names come from the German texts. The data
            // object is replaced, not updated in place.
            Assert.Equal("11:0", editor.XData.Wares.GetKey("Energiezellen"));
            Assert.NotSame(english, editor.XData);

            editor.ChangeLanguage(editor.Lang44, EventArgs.Empty);
            // The X3 folder must be set before switching games, since the new game's data is
            // loaded from it.
            editor.X3Directory = TestGame.GameDir;
            Call(editor, "ClickGame", Field(editor, "menuX3"));
            Assert.Equal(GameMode.X3, editor.XData.GameMode);
            Assert.True(editor.XData.Initialised);
            editor.MakeBackups = false;
            editor.SaveSettings();
            string saved = File.ReadAllText(Path.Combine(TestGame.BinDir, "X3ScriptEditor.cfg"));
            Assert.Contains("MakeBackups=False", saved);
            // '\r' is removed and "\n" is matched, so a line "Game=X3TC" does not pass for
            // "Game=X3".
            Assert.Contains("Game=X3\n", saved.Replace("\r", ""));
            editor.Dispose();
        }
    }
}
