using System;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;

namespace X3_Script_Editor
{
    /// <summary>
    /// Uses GetScrollBarPosition and SetScrollBarPosition from SynchronisedScrollBox to save and
    /// restore the view around each RTF reload.
    /// </summary>
    public class ScriptingBox : SynchronisedScrollBox
    {
        private System.ComponentModel.Container components;

        /// <summary>
        /// RTF prefix put before every rebuilt document: code page, a one-font table, a six-colour
        /// table and paragraph defaults. A marker ╚N becomes \cfN, which picks the Nth colour: 1
        /// white, 2 green, 3 blue, 4 yellow, 5 red, 6 grey.
        /// </summary>
        protected string _Header;
        /// <summary>
        /// Shared by every instance and assigned to Font in the constructor, so the header's font
        /// size is derived from it.
        /// </summary>
        public static Font currentFont = new Font("Courier New", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)(0)));
        /// <summary>
        /// Ordered list of Highlight entries applied to each non-comment line in Highlight().
        /// </summary>
        protected ArrayList _highlights;
        /// <summary>
        /// Names of accepted files gathered in DragEnter and consumed in DragDrop; null when the
        /// current drag holds no accepted file.
        /// </summary>
        protected ArrayList _dndFilenames;
        /// <summary>
        /// True while an RTF reload runs; it blocks re-entry into Highlight and suppresses WM_PAINT
        /// in WndProc.
        /// </summary>
        protected bool _updating;

        protected Editor _editor;

        /// <summary>
        /// Saved by StorePosition and read back by RestorePosition, so the two must be called in
        /// that order.
        /// </summary>
        protected Win32.Point _storedScrollPos;
        protected int _storedCursorPos;

        /// <summary>
        /// RTF code page keyword placed in _Header. It reaches the RTF only when the constructor or
        /// UpdateFont rebuilds _Header.
        /// </summary>
        protected string _codePage;
        protected bool _useSpecialCharacterHandling;

        public ScriptingBox(Editor ed)
        {
            InitializeComponent();
            _editor = ed;

            this.AcceptsTab = true;
            this.AutoWordSelection = true;
            this.ForeColor = Color.White;
            this.BackColor = Color.Black;
            this.Font = currentFont;
            this.WordWrap = false;
            this.ScrollBars = RichTextBoxScrollBars.Both;

            // The code page and character handling are picked from the editor's language code, the
            // same way UpdateText and Highlight(ArrayList) pick them.
            _codePage = "ansicpg1252";
            _useSpecialCharacterHandling = false;
            if ((_editor.Language == "42") || (_editor.Language == "48"))
            {
                _codePage = "ansicpg1250";
                _useSpecialCharacterHandling = true;
            }

            this._Header = "{\\rtf1\\ansi\\" + _codePage + "\\deff0\\deflang1033";
            this._Header += "{\\fonttbl{\\f0\\fnil\\fcharset0 Courier New;}}";
            this._Header += "{\\colortbl ;";
            this._Header += "\\red255\\green255\\blue255;";
            this._Header += "\\red0\\green255\\blue0;";
            this._Header += "\\red0\\green128\\blue255;";
            this._Header += "\\red255\\green255\\blue0;";
            this._Header += "\\red255\\green0\\blue0;";
            this._Header += "\\red128\\green128\\blue128;";
            this._Header += "}";
            // RTF \fs takes half-points, so the point size is doubled: 8.25 gives 16.5, which
            // Math.Round rounds to even, 16.
            string fontSize = ((int)Math.Round(this.Font.Size * 2)).ToString();
            this._Header += "\\viewkind4\\uc1\\pard\\cf1\\f0\\fs" + fontSize + " ";

            // Each entry pairs a regex with an opening marker ╚N and the closing marker ╚1 (back
            // to white). They are applied in list order, each to the previous one's output, so
            // later patterns can match text that already carries markers; the filter loop in
            // Highlight later removes the resulting nested markers.
            this._highlights = new ArrayList();
            this._highlights.Add(new Highlight("[^\\w${\\.]-?[0-9]+", "╚3", "╚1")); // nubers
            this._highlights.Add(new Highlight("\\[[A-Za-z._]+\\]", "╚2", "╚1")); // [parameters]
            this._highlights.Add(new Highlight("\\$[a-zA-Z_](\\w|\\.|[0-9])*", "╚2", "╚1")); // variables
            this._highlights.Add(new Highlight("'[^'\\\\\\\\]*(?:\\\\\\\\.[^'\\\\\\\\]*)*'", "╚3", "╚1")); // strings
            this._highlights.Add(new Highlight("{[^}]+}", "╚4", "╚1")); // text reference
            this._highlights.Add(new Highlight("^\\s*\\*.*", "╚6", "╚1")); // comments

            // Every text change, typing included, triggers a full re-highlight through Update.
            this.TextChanged += new EventHandler(this.Update);

            // änderung: synchronisedscrollbox sollen scrollen wenn gescrollt wird
            // hab ich abgeschaltet, da es zu funktionsfehlern beim scripteditor führt
            // wenn der pfeiloben/unten-button gedrückt wird
            SynchronisedScrollBox.ScrollEvent -= new VerticalScroll(this.scroll);

            this._updating = false;

            this.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Rebuilds _Header with the current font name and size and the current _codePage. It must
        /// be called after Font changes, or the next reload will bring back the old size.
        /// </summary>
        public void UpdateFont()
        {
            this._Header = "{\\rtf1\\ansi\\" + _codePage + "\\deff0\\deflang1033";
            this._Header += "{\\fonttbl{\\f0\\fnil\\fcharset0 " + this.Font.Name + ";}}";
            this._Header += "{\\colortbl ;";
            this._Header += "\\red255\\green255\\blue255;";
            this._Header += "\\red0\\green255\\blue0;";
            this._Header += "\\red0\\green128\\blue255;";
            this._Header += "\\red255\\green255\\blue0;";
            this._Header += "\\red255\\green0\\blue0;";
            this._Header += "\\red128\\green128\\blue128;";
            this._Header += "}";
            string size2 = ((int)Math.Round(this.Font.Size * 2)).ToString();
            this._Header += "\\viewkind4\\uc1\\pard\\cf1\\f0\\fs" + size2 + " ";
        }

        protected override void Dispose(bool disposing)
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.SuspendLayout();
			// 
			// ScriptingBox
			// 
			this.AllowDrop = true;
			this.HideSelection = false;
			this.Size = new System.Drawing.Size(320, 240);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.ScriptingBox_DragDrop);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.ScriptingBox_DragEnter);
			this.DoubleClick += new System.EventHandler(this.DoubleClickEvent);
			this.ResumeLayout(false);

        }

		#endregion

        public bool Updating
        {
            get
            {
                return this._updating;
            }

            set
            {
                this._updating = value;
            }
        }

        /// <summary>
        /// Stores the scroll offset and caret index so a later RestorePosition can bring the view
        /// back after the content is replaced.
        /// </summary>
        public void StorePosition()
        {
            this._storedScrollPos = this.GetScrollBarPosition();
            this._storedCursorPos = this.SelectionStart;
        }

        public void RestorePosition()
        {
            RestorePosition(true);
        }

        /// <summary>
        /// With resetPos false only the scroll offset is restored and the caret stays where it is.
        /// </summary>
        public void RestorePosition(bool resetPos)
        {
            this.SetScrollBarPosition(this._storedScrollPos);
            if (!resetPos)
            {
                return;
            }

            // A stored position past the end of the text puts the caret at the end.
            if (this._storedCursorPos < this.Text.Length)
            {
                this.SelectionStart = this._storedCursorPos;
            }
            else
            {
                this.SelectionStart = this.Text.Length;
            }
        }

        public void Update(Object sender, EventArgs args)
        {
            this.UpdateText();
        }

        /// <summary>
        /// Highlights only when the configuration value is exactly the string "True". Both branches
        /// turn on special character handling; only the code page depends on the language.
        /// </summary>
        public void UpdateText()
        {
            if (Configuration.Get().Settings["syntax highlighting"] == "True")
            {
                _codePage = "ansicpg1252";
                if ((_editor.Language == "42") || (_editor.Language == "48"))
                {
                    _codePage = "ansicpg1250";
                    _useSpecialCharacterHandling = true;
                }
                // at the moment there is no difference for other languages
                else
                {
                    _codePage = "ansicpg1252";
                    _useSpecialCharacterHandling = true;
                }

                this.Highlight();
            }
        }

        /// <summary>
        /// Rebuilds the whole box as RTF from Lines and reloads it. It returns at once if a reload
        /// is already running, which is what stops setting Rtf from recursing.
        /// </summary>
        public void Highlight()
        {
            if (this._updating)
            {
                return;
            }

            this._updating = true;
            Win32.Point scrollpos = this.GetScrollBarPosition();
            int pos = this.SelectionStart;

            // Setting Rtf below raises TextChanged; detaching Update first keeps the reload from
            // triggering another one.
            this.TextChanged -= new EventHandler(this.Update);

            // The initial capacity is only a size guess; the builder grows if the markup needs
            // more.
            StringBuilder builder = new StringBuilder((int) (this.Text.Length * 1.2));
            builder.Append(this._Header);

            // parse RTF highlighting
            int n = 0;
            string[] lines = this.Lines;
            foreach (string current in lines)
            {
                // escape any backslash that could prevent correct formatting of the resulting script
                string line = current.Replace(@"\", @"\\");

                // special character handling /////////////////////////////////////////////////////////////////////////////////////////
                // all special characters are distinguished  not by codepage but by unicode characters;
                // therefore the ones with codepage will be converted here into unicode characters;
                // otherwise it can come to a mixing of the first 128 characters of ASCII-Code (which are 1:1 the same as in the other codepegas) and the 128 higher codes
                if (this._useSpecialCharacterHandling)
                {
                    StringBuilder transformedLine = new StringBuilder();
                    foreach (char c in line)
                    {
                        ushort i = (ushort) c;

                        if (Char.IsLetter(c) && (c < 65 || c > 90) && (c < 97 || c > 122))
                        {
                            transformedLine.Append(@"\u" + i + c);
                        }
                        else
                        {
                            transformedLine.Append(c);
                        }
                    }
                    line = transformedLine.ToString();
                }
                //////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

                // empty line? use extra '\par'
                if (line.Length == 0)
                {
                    // n counts lines in both branches; \par separates lines, so none is written
                    // after the last one.
                    if (n++ != (lines.Length - 1))
                    {
                        builder.Append(@"\par ");
                    }
                }
                else
                {
                    // A line whose first non-blank character is '*' is a comment: it is grey as a
                    // whole and no other highlight applies.
                    if (line.Trim().StartsWith("*"))
                    {
                        line = "╚6" + line + "╚1";
                    }
                    else
                    {
                        foreach (Highlight highlight in this._highlights)
                        {
                            line = highlight.ApplyTo(line);
                        }
                        // Inserted directly as RTF colour codes rather than as markers, so the
                        // filter loop below does not see it.
                        line = Regex.Replace(line, "null", @"\cf2 null\cf1 ");
                    }

                    // Braces are escaped only after the highlights have run, because the text
                    // reference pattern has to match raw braces; the braces in _Header are never
                    // touched because it is appended separately.
                    line = Regex.Replace(line, "{", @"\{");
                    line = Regex.Replace(line, "}", @"\}");

                    // filter multiple closing font commands
                    StringBuilder stringbuilder = new StringBuilder();
                    int counter = 0;
                    // Keeps only the outermost opening marker and its matching ╚1 and drops nested
                    // ones together with their digit. For example "╚2$a╚3 5╚1╚1": ╚2 is kept
                    // (counter 1), ╚3 is dropped (2), the first ╚1 is dropped (1) and the last is
                    // kept (0), giving "╚2$a 5╚1".
                    for (int i = 0; i < line.Length - 1; ++i)
                    {
                        char c = line[i];
                        if (c == '╚')
                        {
                            char second = line[i+1];
                            if (second == '1')
                            {
                                --counter;
                                if (counter == 0)
                                {
                                    stringbuilder.Append(c);
                                }
                                else
                                {
                                    // Skips the marker's digit too, so no stray digit is left in
                                    // the text.
                                    ++i;
                                }
                            }
                            else
                            {
                                ++counter;
                                if (counter == 1)
                                {
                                    stringbuilder.Append(c);
                                }
                                else
                                {
                                    ++i;
                                }
                            }
                        }
                        else
                        {
                            stringbuilder.Append(c);
                        }
                    }
                    // The loop stops one short so that line[i+1] stays in range; the final
                    // character is copied here. The line is non-empty in this branch.
                    stringbuilder.Append(line[line.Length - 1]);
                    line = stringbuilder.ToString();

                    // highlight marker will be manually added after each color switch command in the string
                    line = Regex.Replace(line, @"╚(\d)", @"\cf$1 ");
                    builder.Append(line);

                    if (n++ != (lines.Length - 1))
                    {
                        builder.Append(@"\par ");
                    }
                }
            }

            string final_RTF = builder.ToString();

            this.Rtf = final_RTF;
            this.TextChanged += new EventHandler(this.Update);
            // The caret and scroll offset are put back because replacing Rtf resets them.
            this.SelectionStart = pos;
            this.SetScrollBarPosition(scrollpos);
            this._updating = false;

            // Forces the repaint that WndProc suppressed while _updating was set.
            this.Invalidate();
        }

        /// <summary>
        /// Works like Highlight() but paints lines listed in errorLines with colour 5 and no other
        /// highlighting. errorLines holds 1-based line numbers as strings in ascending order,
        /// because only the first entry is compared. Matched entries are removed, so the caller's
        /// list is used up, and a non-numeric entry makes Int32.Parse throw.
        /// </summary>
        public void Highlight(ArrayList errorLines)
        {
            if (this._updating)
            {
                return;
            }

            this._updating = true;

            // not all have a script to test; therefore here a default changing back
            if ((_editor.Language == "42") || (_editor.Language == "48"))
            {
                _codePage = "ansicpg1250";
                _useSpecialCharacterHandling = true;
            }
            // at the moment there is no difference for other languages
            else
            {
                _codePage = "ansicpg1252";
                _useSpecialCharacterHandling = true;
            }

            Win32.Point scrollpos = this.GetScrollBarPosition();
            int pos = this.SelectionStart;

            this.TextChanged -= new EventHandler(this.Update);

            StringBuilder builder = new StringBuilder((int) (this.Text.Length * 1.2));
            builder.Append(this._Header);

            int n = 0;
            string[] lines = this.Lines;
            foreach (string current in lines)
            {
                // escape any backslash that could prevent correct formatting of the resulting script
                string line = current.Replace(@"\", @"\\");

                // special character handling /////////////////////////////////////////////////////////////////////////////////////////
                // all special characters are distinguished  not by codepage but by unicode characters;
                // therefore the ones with codepage will be converted here into unicode characters;
                // otherwise it can come to a mixing of the first 128 characters of ASCII-Code (which are 1:1 the same as in the other codepegas) and the 128 higher codes
                if (this._useSpecialCharacterHandling)
                {
                    StringBuilder transformedLine = new StringBuilder();
                    foreach (char c in line)
                    {
                        ushort i = (ushort)c;

                        if (Char.IsLetter(c) && (c < 65 || c > 90) && (c < 97 || c > 122))
                        {
                            transformedLine.Append(@"\u" + i + c);
                        }
                        else
                        {
                            transformedLine.Append(c);
                        }
                    }
                    line = transformedLine.ToString();
                }
                //////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

                // empty line? use extra '\par'
                if (line.Length == 0)
                {
                    // an error on an empty line is used up here, so later error lines still match
                    if (errorLines.Count > 0 && n + 1 == Int32.Parse(errorLines[0] as String))
                        errorLines.RemoveAt(0);
                    if (n++ != (lines.Length - 1))
                    {
                        builder.Append(@"\par ");
                    }
                }
                else
                {
                    // With no errors left, "0" never matches, since n+1 is at least 1.
                    string firstErrorLine = (errorLines.Count > 0) ? errorLines[0] as String : "0";

                    // is this the line with the error?
                    if (n+1 == Int32.Parse(firstErrorLine))
                    {
                        errorLines.RemoveAt(0);

                        line = line.Insert(0, @"\cf5 ");
                        line = line + @"\cf1 ";

                        line = Regex.Replace(line, "{", @"\{");
                        line = Regex.Replace(line, "}", @"\}");
                    }
                    else
                    {
                        if (line.Trim().StartsWith("*"))
                        {
                            line = "╚6" + line + "╚1";
                        }
                        else
                        {
                            foreach (Highlight highlight in this._highlights)
                            {
                                line = highlight.ApplyTo(line);
                            }
                            line = Regex.Replace(line, "null", @"\cf2 null\cf1 ");
                        }

                        line = Regex.Replace(line, "{", @"\{");
                        line = Regex.Replace(line, "}", @"\}");

                        // filter multiple closing font commands
                        StringBuilder stringbuilder = new StringBuilder();
                        int counter = 0;
                        for (int i = 0; i < line.Length - 1; ++i)
                        {
                            char c = line[i];
                            if (c == '╚')
                            {
                                char second = line[i + 1];
                                if (second == '1')
                                {
                                    --counter;
                                    if (counter == 0)
                                    {
                                        stringbuilder.Append(c);
                                    }
                                    else
                                    {
                                        ++i;
                                    }
                                }
                                else
                                {
                                    ++counter;
                                    if (counter == 1)
                                    {
                                        stringbuilder.Append(c);
                                    }
                                    else
                                    {
                                        ++i;
                                    }
                                }
                            }
                            else
                            {
                                stringbuilder.Append(c);
                            }
                        }
                        stringbuilder.Append(line[line.Length - 1]);
                        line = stringbuilder.ToString();

                        // highlight marker will be manually added after each color switch command in the string
                        line = Regex.Replace(line, @"╚(\d)", @"\cf$1 ");
                    }

                    builder.Append(line);

                    if (n++ != (lines.Length - 1))
                    {
                        builder.Append(@"\par ");
                    }
                }
            }

            this.Rtf = builder.ToString();
            this.TextChanged += new EventHandler(this.Update);
            this.SelectionStart = pos;
            this.SetScrollBarPosition(scrollpos);
            // Unlike Highlight(), this also scrolls the caret into view after restoring the
            // offset.
            this.ScrollToCaret();

            this._updating = false;

            this.Invalidate();
        }

        /// <summary>
        /// While _updating is set, paint messages are dropped so the half-rebuilt content is never
        /// drawn; Highlight calls Invalidate afterwards to repaint.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch(m.Msg)
            {
                case (int) Win32.Msg.WM_PAINT:
                    if (this._updating)
                    {
                        return;
                    }
                    base.WndProc(ref m);
                    return;

                default:
                    base.WndProc(ref m);
                    return;
            }
        }


        /// <summary>
        /// Passes the file names gathered in DragEnter to the editor, then clears the list so a
        /// later drop cannot reuse it. Exceptions are logged rather than raised.
        /// </summary>
        void ScriptingBox_DragDrop(object sender, DragEventArgs e)
        {
            try {

                if (this._dndFilenames != null) {
                    string[] arr = new string[this._dndFilenames.Count];
                    for (int i = 0; i < arr.Length; i++) {
                        arr[i] = this._dndFilenames[i] as string;
                    }
                    this._editor.LoadFiles(arr);
                }

                this._dndFilenames = null;

            } catch (Exception ex) {
                X3_Script_Editor.Logger.LogError(ex, "Drag and drop error");
            }
        }

        /// <summary>
        /// Accepts the drag only if it contains a file ending in .xml, .pck or .txt, compared in
        /// lower case. Other file names in the same drag are ignored; if none match, the list is
        /// reset to null and no drop effect is set.
        /// </summary>
        void ScriptingBox_DragEnter(object sender, DragEventArgs e)
        {
            try {
                this._dndFilenames = new ArrayList();

                // "FileDrop" is the standard Windows Forms format name for a list of dropped file
                // paths.
                Array arr = e.Data.GetData("FileDrop") as Array;

                if (arr != null) {
                    bool found = false;

                    foreach (string filename in arr) {
                        if (filename.ToLower().EndsWith(".xml") || filename.ToLower().EndsWith(".pck") || filename.ToLower().EndsWith(".txt"))
                        {
                            found = true;
                            this._dndFilenames.Add(filename);
                        }
                    }

                    if (found) {
                        e.Effect = DragDropEffects.Move;
                        return;
                    }
                }
                
                this._dndFilenames = null;
                
            } catch (Exception ex) {
                X3_Script_Editor.Logger.LogError(ex, "Drag and drop enter error");
            }
        }

        /// <summary>
        /// Double-clicking a RetVar, Var or RefObj word widens the selection to the enclosing
        /// &lt;...&gt; tag; any other double-click only trims a trailing space.
        /// </summary>
        private void DoubleClickEvent(object sender, EventArgs e)
        {
            if (this.SelectedText == "RetVar" || this.SelectedText == "Var" || this.SelectedText == "RefObj")
            {
                // select the entire '<RetVar name=\'** $Var1 **\' value=\'XP\' />' string...
                int start = this.Text.LastIndexOf("<", this.SelectionStart);
                // LastIndexOf searches backwards from the caret and IndexOf forwards, so with the
                // caret inside "<Var x />" the selection runs from '<' to '>' inclusive.
                int end = this.Text.IndexOf(">", this.SelectionStart);

                if (start >= 0 && end >= 0)
                {
                    this.SelectionStart = start;
                    this.SelectionLength = end - start + 1;
                }
            }

            // manually update selection length, since it sometimes selects one space too much
            else
            {
                // The check on SelectionLength > 0 keeps the index from going below zero on an
                // empty selection.
                if (this.SelectionLength > 0 && this.SelectedText[this.SelectionLength - 1] == ' ')
                {
                    this.SelectionLength -= 1;
                }
            }
        }
    }

    /// <summary>
    /// Signature used by SynchronisedScrollBox.ScrollEvent; the box that scrolled is passed as
    /// sender.
    /// </summary>
    public delegate void VerticalScroll(SynchronisedScrollBox sender);
}
