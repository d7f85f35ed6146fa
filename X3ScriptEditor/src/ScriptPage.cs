/*
 * Pairs a scripting box with a line-number column on one tab, keeps the tab title showing the
 * script name and an unsaved mark, and holds the script's details. Edits in the box grow the
 * number column ahead of the text and mark the page unsaved. Setting FileName notes the file's
 * write time, which FileChanged then compares against.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace X3_Script_Editor
{
    /// <summary>
    /// One open script: a tab with its scripting box, the line numbers beside it, and the
    /// script's information and file.
    /// </summary>
    public class ScriptPage : TabPage
    {
        private ScriptingBox _editBox;
        private LineNumberBox _lineNumbers;
        private bool _closed;
        private bool _unsaved;
        private string _scriptName = "";
        private string _scriptCommand = "";
        private string _description = "";
        private string _scriptVersion = "1";
        private string _fileName = "";
        private DateTime _fileTime;
        /// <summary>
        /// The getter hands out this list itself, so callers add and remove arguments in place.
        /// </summary>
        private ArrayList _arguments = new ArrayList();

        public ScriptPage(Editor editor, string name)
        {
            _lineNumbers = new LineNumberBox(1000);
            _lineNumbers.Dock = DockStyle.Left;
            _lineNumbers.Width = 40;
            _lineNumbers.TabStop = false;
            _editBox = new ScriptingBox(editor);
            _editBox.TextChanged += new EventHandler(changed);
            Controls.Add(_editBox);
            Controls.Add(_lineNumbers);
            ScriptName = name;
        }

        private void changed(object sender, EventArgs e)
        {
            // Changes made while the box reports Updating are ignored, so they neither renumber
            // nor mark the page unsaved.
            if (_editBox.Updating)
                return;
            // Renumbers once the text comes within one line of the numbered count, doubling ahead:
            // 600 lines against 601 numbers renumbers to 1200.
            if (_editBox.Lines.Length + 1 >= _lineNumbers.Lines.Length)
                _lineNumbers.Renumber(_editBox.Lines.Length * 2);
            Unsaved = true;
        }

        public ScriptingBox EditBox
        {
            get { return _editBox; }
        }

        public LineNumberBox LineNumbers
        {
            get { return _lineNumbers; }
        }

        public bool Closed
        {
            get { return _closed; }
            set { _closed = value; }
        }

        public bool Unsaved
        {
            get { return _unsaved; }
            set
            {
                _unsaved = value;
                // Both this setter and ScriptName's rebuild the title from the name and the flag,
                // so either can be set first and the title still reads "name *" when unsaved.
                Text = _scriptName + (value ? " *" : "");
            }
        }

        public string ScriptName
        {
            get { return _scriptName; }
            set
            {
                _scriptName = value;
                Text = value + (_unsaved ? " *" : "");
            }
        }

        public string ScriptCommand
        {
            get { return _scriptCommand; }
            set { _scriptCommand = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string ScriptVersion
        {
            get { return _scriptVersion; }
            set { _scriptVersion = value; }
        }

        public ArrayList Arguments
        {
            get { return _arguments; }
        }

        /// <summary>
        /// The file the script came from or was saved to; setting it notes the file's time.
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                // A path with no file notes MinValue, and FileChanged reports false until such a
                // file exists.
                _fileTime = File.Exists(value) ? File.GetLastWriteTime(value) : DateTime.MinValue;
            }
        }

        /// <summary>
        /// True once, when the file has been written by something else since it was noted.
        /// </summary>
        public bool FileChanged()
        {
            // An empty name, a missing file or an unchanged write time all report no change.
            if (_fileName == "" || !File.Exists(_fileName) || File.GetLastWriteTime(_fileName) == _fileTime)
                return false;
            // Noting the new time makes later calls return false until the file is written again.
            _fileTime = File.GetLastWriteTime(_fileName);
            return true;
        }
    }
}
