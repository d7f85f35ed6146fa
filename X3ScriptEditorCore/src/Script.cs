using System.Collections;
using System.Text;
using System.Xml;

namespace X3_Script_Editor
{
    /// <summary>
    /// One script: its header, arguments, variables and commands (visible and hidden in text
    /// order), written out as text or as the game's script XML.
    /// </summary>
    public class Script
    {
        private string _name = "";
        private string _command = "";
        private string _description = "";
        private string _scriptVersion = "1";
        private string _gameVersion;
        private bool _sectorRefs;
        private ArrayList _arguments = new ArrayList();
        private ArrayList _variables = new ArrayList();
        private ArrayList _commands = new ArrayList();
        /// <summary>
        /// Only addHiddenScriptCommand fills this list, and only this list feeds code-array slot 8;
        /// hidden commands added through addScriptCommand go to the source text only.
        /// </summary>
        private ArrayList _hiddenCommands = new ArrayList();

        public Script(XData xdata, GameMode game)
        {
            // the engine version each game writes into its scripts
            switch (game)
            {
                case GameMode.X2: _gameVersion = "25"; break;
                case GameMode.X3: _gameVersion = "39"; break;
                case GameMode.X3TC: _gameVersion = "44"; break;
                default: _gameVersion = "50"; break;
            }
        }

        public string Name { get { return _name; } set { _name = value; } }
        public string Command { get { return _command; } set { _command = value; } }
        public string Description { get { return _description; } set { _description = value; } }
        public string ScriptVersion { get { return _scriptVersion; } set { _scriptVersion = value; } }
        public string GameVersion { get { return _gameVersion; } set { _gameVersion = value; } }
        public bool SectorRefs { get { return _sectorRefs; } set { _sectorRefs = value; } }
        public ArrayList Arguments { get { return _arguments; } }
        public ArrayList Variables { get { return _variables; } }
        public ArrayList Commands { get { return _commands; } }

        /// <summary>
        /// An argument is also the script's next variable.
        /// </summary>
        public void addArgument(ScriptArgument arg)
        {
            _arguments.Add(arg);
            // The variable's name is its current position in the list, so arguments must be added
            // before any plain variable to keep argument i at variable index i.
            Variable v = new Variable(_variables.Count.ToString(), arg.Name);
            v.Argument = arg;
            _variables.Add(v);
        }

        public void addVariable(Variable v)
        {
            _variables.Add(v);
        }

        public bool variableExists(string name)
        {
            return getVariableFromName(name) != null;
        }

        /// <summary>
        /// This is a linear search, and it returns the first variable with that name when names
        /// repeat.
        /// </summary>
        public Variable getVariableFromName(string name)
        {
            foreach (Variable v in _variables)
                if (v.Name == name)
                    return v;
            return null;
        }

        public void addScriptCommand(ScriptCommand cmd)
        {
            _commands.Add(cmd);
        }

        public void addHiddenScriptCommand(ScriptCommand cmd)
        {
            _hiddenCommands.Add(cmd);
        }

        /// <summary>
        /// One line per command. The inserted jumps have no text and are left out; an empty
        /// command stays a single space, so no line is empty.
        /// </summary>
        public ArrayList outputToText()
        {
            ArrayList lines = new ArrayList();
            foreach (ScriptCommand cmd in _commands)
            {
                string s = cmd.outputToText();
                // Commands with empty text are dropped. Text made only of spaces is kept
                // untrimmed, so a single space stays a single space.
                if (s.Length > 0)
                    lines.Add(s.Trim().Length > 0 ? s.Trim() : s);
            }
            return lines;
        }

        public void outputToXML(bool indent)
        {
            outputToXML(_name + ".xml", indent);
        }

        /// <summary>
        /// Writes the game's script file: header, arguments, the source text, and the code array.
        /// </summary>
        public void outputToXML(string file, bool indent)
        {
            // The file is written as UTF-8 without a byte-order mark, and the finally block closes
            // the writer even if writing fails.
            XmlTextWriter writer = new XmlTextWriter(file, new UTF8Encoding(false));
            if (indent)
                writer.Formatting = Formatting.Indented;
            try
            {
                // The XML declaration is written with standalone set to yes.
                writer.WriteStartDocument(true);
                writer.WriteStartElement("script");
                writer.WriteElementString("name", _name);
                writer.WriteElementString("version", _scriptVersion);
                writer.WriteElementString("engineversion", _gameVersion);
                writer.WriteElementString("description", _description);

                writer.WriteStartElement("arguments");
                for (int i = 0; i < _arguments.Count; i++)
                {
                    ScriptArgument arg = _arguments[i] as ScriptArgument;
                    writer.WriteStartElement("argument");
                    writer.WriteAttributeString("index", (i + 1).ToString());
                    writer.WriteAttributeString("name", arg.Name);
                    writer.WriteAttributeString("type", arg.Type);
                    writer.WriteAttributeString("desc", arg.Description);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                writer.WriteStartElement("sourcetext");
                // Numbers count only the lines actually written, formatted to three digits, so the
                // third line is 003.
                int lineNumber = 1;
                foreach (ScriptCommand cmd in _commands)
                {
                    string xml = cmd.outputToXMLText();
                    if (xml.Length == 0)
                        continue;
                    writer.WriteStartElement("line");
                    writer.WriteAttributeString("linenr", lineNumber++.ToString("000"));
                    writer.WriteRaw(xml);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                writer.WriteStartElement("codearray");
                writer.WriteStartElement("sval");
                writer.WriteAttributeString("type", "array");
                writer.WriteAttributeString("size", "10");
                writeValue(writer, _name);
                writeValue(writer, _gameVersion);
                writeValue(writer, _description);
                writeValue(writer, _scriptVersion);
                writeValue(writer, _sectorRefs ? "1" : "0");

                // writeArrayStart leaves the element open, so each array needs the matching
                // WriteEndElement after its children.
                writeArrayStart(writer, _variables.Count);
                foreach (Variable v in _variables)
                    v.outputToCode(writer);
                writer.WriteEndElement();

                ArrayList visible = new ArrayList();
                foreach (ScriptCommand cmd in _commands)
                {
                    // compile must run before CodeArray is read; hidden commands and commands with
                    // an empty code array are left out of slot 6.
                    cmd.compile();
                    if (cmd.Type != ScriptCommand.CommandType.HiddenCommand && cmd.CodeArray.Count > 0)
                        visible.Add(cmd);
                }
                writeArrayStart(writer, visible.Count);
                foreach (ScriptCommand cmd in visible)
                    cmd.outputToCode(writer);
                writer.WriteEndElement();

                writeArrayStart(writer, _arguments.Count);
                foreach (ScriptArgument arg in _arguments)
                    arg.outputToCode(writer);
                writer.WriteEndElement();

                writeArrayStart(writer, _hiddenCommands.Count);
                foreach (ScriptCommandHidden cmd in _hiddenCommands)
                    cmd.outputToCodeComments(writer);
                writer.WriteEndElement();

                writeValue(writer, _command);
                // These three calls close, in turn, the code-array sval, codearray and script.
                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            finally
            {
                writer.Close();
            }
        }

        private static void writeArrayStart(XmlTextWriter writer, int size)
        {
            writer.WriteStartElement("sval");
            writer.WriteAttributeString("type", "array");
            writer.WriteAttributeString("size", size.ToString());
        }

        /// <summary>
        /// The type comes from whether the text parses as an int: "39" is written as int and "" as
        /// string, so a numeric description is also typed int.
        /// </summary>
        private static void writeValue(XmlTextWriter writer, string value)
        {
            int number;
            writer.WriteStartElement("sval");
            writer.WriteAttributeString("type", int.TryParse(value, out number) ? "int" : "string");
            writer.WriteAttributeString("val", value);
            writer.WriteEndElement();
        }
    }
}
