/*
 * Commands that exist only inside the editor: comments, commented-out commands, a no-op, and
 * keywords such as end, else, continue and break, told apart by the string in _cmdID. compile
 * writes the adjusted line number, the ID and the parameters, then the wrapped command's comment
 * compilation when one is set. outputToCode writes nothing, so these commands stay out of the game
 * code. outputToCodeComments writes the compiled entries as a typed array instead, compiling first
 * if needed.
 */
#region Using Directives

using System;
using System.Collections;
using System.Xml;

#endregion

namespace X3_Script_Editor
{
    public class ScriptCommandHidden : ScriptCommand
    {
        // Special CommandIDs for Hidden Commands, used internally
        public static string CMD_COMMENT = "1";
        public static string CMD_NULLOP = "2";     // No - Op - this doesn't do anything
        public static string CMD_COMMENTED_COMMAND = "3";
        public static string CMD_END = "4";
        public static string CMD_ELSE = "5";
        public static string CMD_CONTINUE = "6";
        public static string CMD_BREAK = "7";

        /// <summary>
        /// Starts null. compile appends it whenever it is set, while the output methods read it
        /// only for CMD_COMMENTED_COMMAND.
        /// </summary>
        private ScriptCommand _commentedCommand;

        #region Constructors

        public ScriptCommandHidden(string cmdID, int adjustedLineNumber, XData xdatabase)
        {
            _cmdID = cmdID;
            _cmdType = ScriptCommand.CommandType.HiddenCommand;
            _xdata = xdatabase;
            _commentedCommand = null;
            _params = new ArrayList();
            _adjustedLineNumber = adjustedLineNumber;
            _lineNumber = 0;
        }

        public ScriptCommandHidden(string cmdID, XData xdatabase)
            : this(cmdID, 0, xdatabase)
        { }

        #endregion
        #region Properties

        public ScriptCommand CommentedCommand
        {
            get { return _commentedCommand; }
            set { _commentedCommand = value; }
        }

        #endregion

        public override void compile()
        {
            _compiled = true;
            _codeArray.Clear();
            _codeArray.Add(_adjustedLineNumber.ToString());
            _codeArray.Add(_cmdID);

            // add parameters
            foreach (Parameter param in _params)
                param.compile(_codeArray);

            if (_commentedCommand != null)
            {
                // The wrapped command rebuilds its own CodeArray as a comment, and those entries
                // are copied in after this command's own.
                _commentedCommand.compileAsComment();
                foreach (string str in _commentedCommand.CodeArray)
                    _codeArray.Add(str);
            }
        }

        public override string outputToText()
        {
            // This branch needs CommentedCommand set, or it throws NullReferenceException.
            if (_cmdID == CMD_COMMENTED_COMMAND) // comment command
                return "* " + _commentedCommand.outputToText().Trim();
            if (_cmdID == CMD_COMMENT) // comment
            {
                // A comment keeps its text as a Placeholder in the first parameter, so a
                // CMD_COMMENT command needs one there.
                Placeholder P = _params[0] as Placeholder;
                return P.outputToText(_xdata);
            }
            if (_cmdID == CMD_NULLOP)
                return " ";
            // otherwise, a hidden command
            return _xdata.HiddenCommands[_cmdID];
        }

        public override string outputToXMLText()
        {
            if (_cmdID == CMD_COMMENTED_COMMAND) // comment command
                return "<comment>* " + _commentedCommand.outputToXMLText() + "</comment>";
            if (_cmdID == CMD_COMMENT) // comment
            {
                Placeholder P = _params[0] as Placeholder;
                // The comment text is escaped here, with & replaced first so the entities added
                // after it survive.
                string P_s = P.outputToXMLText(_xdata);
                // escape
                P_s = P_s.Replace("&", "&amp;");
                P_s = P_s.Replace("<", "&lt;");
                P_s = P_s.Replace(">", "&gt;");
                return "<comment>" + P_s + "</comment>";
            }
            if (_cmdID == CMD_NULLOP)
                return " ";
            // otherwise, a hidden command
            return "<text>" + _xdata.HiddenCommands[_cmdID] + "</text>";
        }

        public override void outputToCode(System.Xml.XmlTextWriter writer)
        {
            // don't expose to the game
        }

        public void outputToCodeComments(System.Xml.XmlTextWriter writer)
        {
            if (!_compiled) compile();

            writer.WriteStartElement("sval");
            writer.WriteAttributeString("type", "array");
            writer.WriteAttributeString("size", _codeArray.Count.ToString());
            foreach (string token in _codeArray)
            {
                writer.WriteStartElement("sval");
                // Entries marked with "#STRING#" have every occurrence of the marker removed and
                // are typed as strings.
                if (token.StartsWith("#STRING#"))
                {
                    string outstr = token.Replace("#STRING#", "");
                    writer.WriteAttributeString("type", "string");
                    writer.WriteAttributeString("val", outstr);
                }
                else
                {
                    // probably shouldn't be comparing numbers like this
                    bool match = true;
                    // Any other entry is typed int only when it is non-empty, made of digits and
                    // dashes with at most one dash, and not a lone "-". For example, "42" and "-7"
                    // are ints, while "--7", "abc" and "" are strings.
                    int dashcount = 0;
                    for (int i = 0; i < token.Length; i++)
                    {
                        char c = token[i];
                        match &= ((c >= 48 && c <= 57) || c == 45); // 48-57 = 0-9, 45 = dash
                        if (c == 45)
                            dashcount += 1;
                    }
                    if (match && dashcount > 1)
                        match = false; // too many dashes
                    if (token == "-")
                        match = false; // stand-alone dash
                    if (match && token.Length > 0) // integer
                        writer.WriteAttributeString("type", "int");
                    else // string
                        writer.WriteAttributeString("type", "string");

                    writer.WriteAttributeString("val", token);
                }
                writer.WriteEndElement(); // sval
            }
            writer.WriteEndElement(); // sval
        }
    }
}
