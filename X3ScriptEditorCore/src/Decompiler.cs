using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml;

namespace X3_Script_Editor
{
    /// <summary>
    /// Reads a script file (.xml, or .pck: scrambled and gzipped) back into a <c>Script</c> whose
    /// commands write the same text the compiler reads.
    /// </summary>
    public class Decompiler
    {
        private XData _xdata;
        private string _fileName = "";
        private Script _script;
        private Dictionary<int, string> _labels;

        public Decompiler(XData xdata)
        {
            _xdata = xdata;
        }

        /// <summary>
        /// The script being read; called scripts are looked for beside it.
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        public Script decompile(string file, GameMode game)
        {
            // Stored so that loadScriptArguments, reached through decodeCommand for each call,
            // searches the folder of this file.
            _fileName = file;
            XmlDocument doc = load(file);
            XmlNode code = codeArray(doc);

            _script = new Script(_xdata, game);
            // Slots 0 to 4 and 9 hold single values; slots 5 to 8 are arrays that are read below.
            _script.Name = value(code.ChildNodes[0]);
            _script.GameVersion = value(code.ChildNodes[1]);
            _script.Description = value(code.ChildNodes[2]);
            _script.ScriptVersion = value(code.ChildNodes[3]);
            _script.SectorRefs = value(code.ChildNodes[4]) != "0";
            _script.Command = value(code.ChildNodes[9]);

            // addArgument also adds one variable per argument, so the loop below starts after
            // them. For example, with 2 arguments and 5 names it adds only names 2, 3 and 4,
            // keeping variable indices equal to slot positions.
            foreach (ScriptArgument arg in readArguments(doc))
                _script.addArgument(arg);
            XmlNodeList names = code.ChildNodes[5].ChildNodes;
            for (int i = _script.Variables.Count; i < names.Count; i++)
                _script.addVariable(new Variable(i.ToString(), value(names[i])));

            List<List<string>> visible = arrays(code.ChildNodes[6]);
            List<List<string>> hidden = arrays(code.ChildNodes[8]);

            // a goto or gosub holds the index of its label's command
            _labels = new Dictionary<int, string>();
            for (int i = 0; i < visible.Count; i++)
                if (visible[i][0] == "101")
                    _labels[i] = visible[i][1];

            // each hidden command stands before the visible command its index names; the jumps
            // the compiler inserted (112) have no text of their own
            int h = 0;
            // Trace with hidden indices [0, 0, 2] and three visible commands: v=0 emits both
            // hidden 0 entries and then visible 0; v=1 emits visible 1; v=2 emits hidden 2 and
            // then visible 2.
            for (int v = 0; v < visible.Count; v++)
            {
                for (; h < hidden.Count && int.Parse(hidden[h][0]) <= v; h++)
                    _script.addScriptCommand(decodeHidden(hidden[h]));
                int pos = 0;
                // pos restarts at 0 because each visible entry is its own array, with the command
                // id in element 0.
                if (visible[v][0] != "112")
                    _script.addScriptCommand(decodeCommand(visible[v], ref pos, false));
            }
            // Hidden commands whose index is at or past the visible count follow all visible
            // commands, in their stored order.
            for (; h < hidden.Count; h++)
                _script.addScriptCommand(decodeHidden(hidden[h]));

            return _script;
        }

        /// <summary>
        /// Compares the code arrays of two script files: 0 the same, 1 only the hidden commands
        /// differ, 2 the code differs, -1 they could not be compared.
        /// </summary>
        public int validate(string fileA, string fileB)
        {
            try
            {
                // load wraps any read or parse failure in an exception, which the catch turns into
                // -1.
                XmlNode a = codeArray(load(fileA));
                XmlNode b = codeArray(load(fileB));
                // Every slot except 8 is compared first, so a difference in code wins over a
                // difference in hidden commands alone.
                for (int i = 0; i < 10; i++)
                    if (i != 8 && flatten(a.ChildNodes[i]) != flatten(b.ChildNodes[i]))
                        return 2;
                return flatten(a.ChildNodes[8]) == flatten(b.ChildNodes[8]) ? 0 : 1;
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Could not compare " + fileA + " and " + fileB);
                return -1;
            }
        }

        /// <summary>
        /// The arguments of a called script, found as name.xml or name.pck beside FileName.
        /// realName is set when the file's name differs in case from the one asked for.
        /// </summary>
        public ArrayList loadScriptArguments(string scriptName, out string realName)
        {
            realName = "";
            // The search folder comes from the full path of FileName, so a relative name resolves
            // against the current directory.
            string dir = Path.GetDirectoryName(Path.GetFullPath(_fileName));
            foreach (string file in Directory.GetFiles(dir))
            {
                string ext = Path.GetExtension(file).ToLower();
                string name = Path.GetFileNameWithoutExtension(file);
                // The match ignores case and takes the first .xml or .pck in Directory.GetFiles
                // order; if both exist, which one wins depends on that order.
                if ((ext == ".xml" || ext == ".pck") && string.Equals(name, scriptName, StringComparison.OrdinalIgnoreCase))
                {
                    if (name != scriptName)
                        realName = name;
                    return readArguments(load(file));
                }
            }
            // Callers that treat the arguments as optional catch this, as decodeCommand does.
            throw new XSE_FileNotFoundException("Could not find script " + scriptName + " in " + dir);
        }

        private XmlDocument load(string file)
        {
            try
            {
                string xml;
                // A .pck is read whole through PCKStream, which gives the gzip bytes; these are
                // then decompressed into the XML text.
                if (file.ToLower().EndsWith(".pck"))
                {
                    PCKStream pck = new PCKStream(file, FileMode.Open);
                    byte[] data = new byte[pck.Length];
                    pck.Read(data, 0, data.Length);
                    pck.Close();
                    using (StreamReader reader = new StreamReader(new GZipStream(new MemoryStream(data), CompressionMode.Decompress)))
                        xml = reader.ReadToEnd();
                }
                else
                    xml = File.ReadAllText(file);

                XmlDocument doc = new XmlDocument();
                // With no resolver, references to external DTDs or entities are not fetched while
                // parsing.
                doc.XmlResolver = null;
                doc.LoadXml(XData.CleanXML(xml));
                // The result is ignored; the call only makes a file without a full code array fail
                // here, inside the wrapping catch.
                codeArray(doc);
                return doc;
            }
            catch (Exception e)
            {
                // Every failure, including a missing code array, reaches callers as this one
                // exception type with the original as its inner exception.
                throw new XSE_FileReadErrorException("Could not read script file " + file + ": " + e.Message, e);
            }
        }

        private static XmlNode codeArray(XmlDocument doc)
        {
            XmlNode code = doc.SelectSingleNode("/script/codearray/sval");
            // All later slot reads use indices 0 to 9, so fewer than ten children is rejected up
            // front.
            if (code == null || code.ChildNodes.Count < 10)
                throw new XmlException("no code array");
            return code;
        }

        private ArrayList readArguments(XmlDocument doc)
        {
            ArrayList args = new ArrayList();
            XmlNodeList nodes = doc.SelectNodes("/script/arguments/argument");
            XmlNode codes = codeArray(doc).ChildNodes[7];
            // Argument elements and code-array slot 7 are paired by position; the third
            // constructor value comes from the first value in entry i of slot 7.
            for (int i = 0; i < nodes.Count; i++)
            {
                XmlNode n = nodes[i];
                args.Add(new ScriptArgument(n.Attributes["name"].Value, n.Attributes["type"].Value,
                    value(codes.ChildNodes[i].ChildNodes[0]), n.Attributes["desc"].Value));
            }
            return args;
        }

        private static string value(XmlNode sval)
        {
            return sval.Attributes["val"].Value;
        }

        private static List<List<string>> arrays(XmlNode array)
        {
            List<List<string>> result = new List<List<string>>();
            foreach (XmlNode cmd in array.ChildNodes)
            {
                List<string> values = new List<string>();
                foreach (XmlNode v in cmd.ChildNodes)
                    values.Add(value(v));
                result.Add(values);
            }
            return result;
        }

        private static string flatten(XmlNode sval)
        {
            // A leaf becomes type:val; and an array wraps its children in brackets. For example,
            // an array of int 5 and string a gives [int:5;string:a;], so a change of type alone
            // also counts as a difference.
            if (sval.Attributes["type"].Value != "array")
                return sval.Attributes["type"].Value + ":" + value(sval) + ";";
            string s = "[";
            foreach (XmlNode child in sval.ChildNodes)
                s += flatten(child);
            return s + "]";
        }

        private ScriptCommand decodeHidden(List<string> code)
        {
            // Element 0 is the visible index the command stands before, and element 1 is its kind;
            // a comment with no text element gets an empty comment.
            ScriptCommandHidden cmd = new ScriptCommandHidden(code[1], int.Parse(code[0]), _xdata);
            if (code[1] == ScriptCommandHidden.CMD_COMMENT)
                cmd.addParameterFromCodearray(new Placeholder(Placeholder.PlaceholderType.Comment, code.Count > 2 ? code[2] : ""));
            else if (code[1] == ScriptCommandHidden.CMD_COMMENTED_COMMAND)
            {
                int pos = 2;
                // A commented command's own code starts after the index and the kind, and it is
                // decoded in comment mode.
                cmd.CommentedCommand = decodeCommand(code, ref pos, true);
            }
            return cmd;
        }

        /// <summary>
        /// One command from its code array. In a commented command (comment true) variables and
        /// labels stand by name, and an expression is written in text order.
        /// </summary>
        private ScriptCommand decodeCommand(List<string> code, ref int pos, bool comment)
        {
            string id = code[pos++];
            // Ids below 10 become hidden commands carrying only the id.
            if (int.Parse(id) < 10)
                return new ScriptCommandHidden(id, _xdata);
            if (id == "104")
                return decodeExpression(code, ref pos, comment);

            // Id 102 builds a call command, whose actual and formal arguments are appended after
            // its fixed parameters.
            ScriptCommand cmd = id == "102" ? new ScriptCommandCall(0, _xdata) : new ScriptCommand(id, _xdata);
            if (id == "101")
            {
                // A label command holds only its name; it takes no further parameters.
                cmd.addParameterFromCodearray(new Label(code[pos++], -1));
                return cmd;
            }

            // Entry 0 of ParameterInfo takes nothing from the code array; each later entry
            // consumes values in order, and pos advances by one or two depending on the kind.
            for (int i = 1; i < cmd.ParameterInfo.Length; i++)
            {
                string type = cmd.ParameterInfo[i];
                Parameter p;
                if (type.IndexOf("RetVar") != -1)
                {
                    p = decodeRetVar(code[pos++], comment, false);
                    cmd.RetVar = p;
                }
                else if (type == "Label")
                {
                    string target = code[pos++];
                    string name = target;
                    // Outside comments the target is a visible command index. If no label sits
                    // there, a name such as label7 is made up from the index.
                    if (!comment && !_labels.TryGetValue(int.Parse(target), out name))
                        name = "label" + target;
                    p = new Label(name, -1);
                }
                else if (type == "Script Name")
                    p = new Placeholder(Placeholder.PlaceholderType.ScriptName, code[pos++]);
                else
                    p = decodeValue(code, ref pos, comment);
                cmd.addParameterFromCodearray(p);
            }

            ScriptCommandCall call = cmd as ScriptCommandCall;
            if (call != null)
            {
                ArrayList formal;
                try
                {
                    string realName;
                    // When the called script's file cannot be found or read, the call keeps its
                    // actual arguments but gets no formal ones.
                    formal = loadScriptArguments(call.GetCalledScript(), out realName);
                }
                catch (Exception)
                {
                    formal = new ArrayList();
                }
                // The argument count follows the fixed parameters. Arguments beyond the formal
                // list are added without a matching formal.
                int count = int.Parse(code[pos++]);
                for (int i = 0; i < count; i++)
                {
                    call.addActualParameter(decodeValue(code, ref pos, comment));
                    if (i < formal.Count)
                        call.addFormalParameter(formal[i] as ScriptArgument);
                }
            }
            return cmd;
        }

        private ScriptCommand decodeExpression(List<string> code, ref int pos, bool comment)
        {
            ScriptCommandExpression cmd = new ScriptCommandExpression(0, _xdata);
            // In expressions, a negative return slot becomes a JumpPoint rather than JumpData.
            cmd.RetVar = decodeRetVar(code[pos++], comment, true);
            if (comment)
            {
                // operands stand in line, each operator as "15" and its code
                int count = int.Parse(code[pos++]);
                for (int i = 0; i < count; i++)
                {
                    if (code[pos] == Literal.DATATYPE_OP)
                    {
                        cmd.addOperax(code[pos + 1]);
                        pos += 2;
                        continue;
                    }
                    cmd.addParameterFromCodearray(decodeValue(code, ref pos, true));
                    // Each operand is recorded in the operator list as minus its 1-based position;
                    // for example, operand, operator x, operand gives -1, x, -2.
                    cmd.addOperax((-cmd.Parameters.Count).ToString());
                }
                return cmd;
            }

            // Compiled layout: operand count, the operands, then an optional operator count and
            // the operator codes; the operator part is read only if values remain.
            int paramCount = int.Parse(code[pos++]);
            for (int i = 0; i < paramCount; i++)
                cmd.addParameterFromCodearray(decodeValue(code, ref pos, false));
            if (pos < code.Count)
            {
                int count = int.Parse(code[pos++]);
                for (int i = 0; i < count; i++)
                    cmd.addOperax(code[pos++]);
            }
            return cmd;
        }

        /// <summary>
        /// A return slot holds a variable, the empty return value, or a jump: the jump's kind in
        /// the low byte names its word on page 2007.
        /// </summary>
        private Parameter decodeRetVar(string code, bool comment, bool expression)
        {
            long n;
            // This exact string yields a return variable with index 0 and no name.
            if (code == "-2147483647")
                return new RetVar(new Variable("0", ""));
            if (!long.TryParse(code, out n))
                return new Placeholder(Placeholder.PlaceholderType.CommentedRetVar, code);
            // A non-negative number indexes the script's variables, except in comments, where the
            // raw text is kept as a placeholder.
            if (n >= 0)
                return comment ? (Parameter)new Placeholder(Placeholder.PlaceholderType.CommentedRetVar, code) : new RetVar(_script.Variables[(int)n] as Variable);
            if (!expression)
                return new JumpData(n);
            // The low byte is taken in two's complement, so -255 & 0xFF gives key 1. The full
            // value is kept in JumpData.
            JumpPoint jump = new JumpPoint(_xdata.Returns[(n & 0xFF).ToString()]);
            jump.JumpData = n;
            return jump;
        }

        private Parameter decodeValue(List<string> code, ref int pos, bool comment)
        {
            string type = code[pos++];
            string val = code[pos++];
            // Every value is a type and value pair, so pos always advances by two before any
            // branch.
            if (type == "0")
                return new Parameter(Parameter.ParamType.Null);
            // Type 131074 is taken as a variable index into the script being built, or kept as raw
            // text in comments.
            if (type == "131074")
                return comment ? (Parameter)new Placeholder(Placeholder.PlaceholderType.CommentedVariable, val) : _script.Variables[int.Parse(val)] as Variable;
            if (type == "131075")
            {
                // X2's constants were moved up by 65536 when compiled
                string key = val;
                int id = int.Parse(val) - 65536;
                // For X2, val 65539 gives id 3, so the lookup key is 3; all other values, and
                // every value in other games, use val unchanged.
                if (_xdata.GameMode == GameMode.X2 && (id == 0 || id == 1 || (id >= 3 && id <= 6) || id == 11))
                    key = id.ToString();
                return new Constant(val, _xdata.Constants[key]);
            }

            // Int and string literals are rebuilt with the two-argument constructor; the other
            // types get a display value from the matching XData table.
            Literal l = new Literal(val, val, type);
            if (type == Literal.DATATYPE_INT || type == Literal.DATATYPE_STRING)
                l = new Literal(val, type);
            else if (type == Literal.DATATYPE_WARE)
                l.Value = l.getWare(_xdata);
            else if (type == Literal.DATATYPE_OBJCOMMAND)
                l.Value = l.getObjectCommand(_xdata);
            else if (type == Literal.DATATYPE_WINGCMD)
                l.Value = l.getWingCommand(_xdata);
            else if (type == "65544")
                l.Value = _xdata.SectorNames[val];
            else if (type == Literal.DATATYPE_RACE)
                l.Value = _xdata.RaceNames[val];
            else if (type == Literal.DATATYPE_STATIONSERIAL)
                l.Value = _xdata.StationSerials[val];
            else if (type == Literal.DATATYPE_OBJCLASS)
                l.Value = _xdata.ObjectClasses[val];
            else if (type == Literal.DATATYPE_TRANSPORTCLASS)
                l.Value = _xdata.TransportClasses[val];
            else if (type == Literal.DATATYPE_RELATION)
                l.Value = _xdata.Relations[val];
            else if (type == Literal.DATATYPE_FLRET)
                l.Value = _xdata.FlightReturns[val];
            else if (type == Literal.DATATYPE_SCRIPTDEF)
                l.Value = _xdata.ParamTypes[val];
            else if (type == Literal.DATATYPE_DATATYP)
            {
                // the compiler moves some data types up (2 to 131074, 7 to 65543)
                int k = int.Parse(val);
                // 131074 and 131075 are matched first because the general rule would turn them
                // into 65538 and 65539; 65540, for example, becomes 4.
                k = k == 131074 ? 2 : k == 131075 ? 3 : k > 65536 ? k - 65536 : k;
                l.Value = _xdata.ScriptDataTypes[k.ToString()];
            }
            // A type with no table, or a lookup that finds nothing, shows as a question mark
            // instead of a null value.
            if (l.Value == null)
                l.Value = "?";
            return l;
        }
    }
}
