/*
 * Represents one script command and converts it between three forms: source text, the XML text
 * shown to users, and a numeric code array written as nested sval elements. The constructor looks
 * up the command's parameter info in XData. Parsed parameters then arrive in the order they appear
 * in the text through addParameterFromText, which checks each one against its expected type with
 * checkParameter. Once the last one arrives, they are reordered into code order in _params.
 * Parameters loaded from compiled code go straight into _params through addParameterFromCodearray.
 * compile flattens _params into _codeArray, outputToCode writes that array, and outputToText and
 * outputToXMLText fill the %n slots of the format string in _paramInfo[0].
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;

namespace X3_Script_Editor
{
	public class ScriptCommand
	{
		/// <summary>
		/// Set by compile and compileAsComment; outputToCode compiles only while this is false, so
		/// changes made to _params afterwards are not written until compile is called again.
		/// </summary>
		protected bool _compiled;
		protected bool _interruptable;
		/// <summary>
		/// Flat list of strings that make up the compiled command; an entry prefixed with
		/// "#STRING#" is written as a string value, and every other entry is typed by its
		/// characters in outputToCode.
		/// </summary>
		protected ArrayList _codeArray;
		/// <summary>
		/// Numeric command ID held as a string; after construction it is the resolved ID, not any
		/// key that was passed in.
		/// </summary>
		protected string _cmdID;
		protected CommandType _cmdType;
		protected int _adjustedLineNumber;
		protected int _lineNumber;
		/// <summary>
		/// Entry 0 is the format string with %0..%9 slots, and entry i+1 is the expected type name
		/// of the parameter at code position i.
		/// </summary>
		protected string[] _paramInfo;
		/// <summary>
		/// One entry per % slot in the format string, in text order, giving that slot's code
		/// position. For example, format "%1 x %0" yields [1, 0].
		/// </summary>
		protected int[] _paramOrdering;
		/// <summary>
		/// Parameters in code order, the order used by compile, outputToText and GetCalledScript.
		/// </summary>
		protected ArrayList _params;
		/// <summary>
		/// Parameters in the order they were parsed from text; converted into _params once all
		/// slots are filled.
		/// </summary>
		protected ArrayList _textParams;
		/// <summary>
		/// The RetVar wrapper created in addParameterFromText; outputToXMLText compares against it
		/// by reference to decide which parameter is shown as an assignment target.
		/// </summary>
		protected Parameter _retVar;
		protected XData _xdata;

		/// <summary>
		/// A known command key is taken as its command's ID. Throws a parse exception when the ID
		/// has no parameter entry.
		/// </summary>
		public ScriptCommand(string cmdID, int adjustedLineNumber, XData xdatabase)
		{
			// A direct lookup is tried first; if it fails and the ID is a known key, _cmdID is
			// overwritten with the mapped ID before the second lookup. CommandCode and compile
			// therefore see the resolved ID.
			_cmdID = cmdID;
			_xdata = xdatabase;

			_cmdType = CommandType.Command;
			_compiled = false;
			_codeArray = new ArrayList();
			_interruptable = false;

			_paramInfo = _xdata.CommandParams[_cmdID] as string[];
			if(_paramInfo == null && _xdata.CommandKeys.ContainsKey(_cmdID))
				_paramInfo = _xdata.CommandParams[_cmdID = _xdata.CommandKeys[_cmdID]] as string[];
			// An ID found neither directly nor as a key has no format or types, so construction
			// stops here with the line number for the error report.
			if(_paramInfo == null) {
				throw new XSE_ParseException("Unknown command ID '" + _cmdID + "'", adjustedLineNumber);
			}
			// Must run after _paramInfo is set, because it parses the format string in entry 0 and
			// sizes its result from the number of type entries.
			_paramOrdering = calculateParameterOrdering();
			_params = new ArrayList();
			_textParams = new ArrayList();
			// Entry 0 is the format string, so only the type entries from index 1 on are checked
			// for the leading '@'; a single match marks the whole command.
			for(int c=1; c<_paramInfo.Length; c++) {
				// Check if interruptable
				if(_paramInfo[c][0] == '@') {
					_interruptable = true;
				}
			}

			_adjustedLineNumber = adjustedLineNumber;
			// Only the adjusted line number comes from the caller; LineNumber stays 0 until set
			// through its property.
			_lineNumber = 0;
			_retVar = null;
		}

		public ScriptCommand(string cmdID, XData xdatabase) : this(cmdID, 0, xdatabase) {}

		/// <summary>
		/// For subclasses that build their own content. _cmdID, _cmdType, _params and _xdata are
		/// left at their defaults here, and the one-entry ordering means a single text parameter
		/// completes the set.
		/// </summary>
		protected ScriptCommand() 
		{
			_compiled = false;
			_codeArray = new ArrayList();
			_retVar = null;
			_textParams = new ArrayList();
			_paramOrdering = new int[1];
			_paramInfo = new string[0];
			_interruptable = false;		// False because we shouldn't be interrupting comments/tags.
		}

		public ArrayList CodeArray
		{
			get { return _codeArray; }
		}
		/// <summary>
		/// Returns the resolved numeric ID, which compile parses as an integer.
		/// </summary>
		public string CommandCode
		{
			get { return _cmdID; }
		}
		public CommandType Type
		{
			get { return _cmdType; }
		}
		public int LineNumber
		{
			get { return _lineNumber; }
			set { _lineNumber=value; }
		}
		public int AdjustedLineNumber
		{
			get { return _adjustedLineNumber; }
			set { _adjustedLineNumber=value; }
		}

		public Parameter RetVar
		{
			get { return _retVar; }
			set { _retVar = value; }
		}

		public int[] ParameterOrdering
		{
			get { return _paramOrdering;}
		}

		public string[] ParameterInfo
		{
			get { return _paramInfo;}
		}

		/// <summary>
		/// Code-order list; index i matches type entry i+1 of ParameterInfo and slot %i of the
		/// format.
		/// </summary>
		public ArrayList Parameters
		{
			get { return _params; }
		}

		public bool Interruptable
		{
			get { return _interruptable; }
		}

		/// <summary>
		/// Adds in code order without type checking and without touching _textParams, so it suits
		/// parameters read from compiled code.
		/// </summary>
		public void addParameterFromCodearray(Parameter p)
		{
			_params.Add(p);
		}

		/// <summary>
		/// Returns a warning message, which is empty unless a script-name check could not find the
		/// script file. A parameter that fails its type check throws instead.
		/// </summary>
		public string addParameterFromText(Parameter p)
		{
			// The expected type is chosen by the code position of the next text slot. With
			// ordering [1, 0], the first text parameter is checked against _paramInfo[2] and the
			// second against _paramInfo[1].
			string expType = _paramInfo[_paramOrdering[_textParams.Count]+1];
			string msg = "";

			bool success = checkParameter(expType, p, out msg);
			if(success == false) {
				throw new Exception("Incorrect parameter; expected: " + expType);
			}

			// A script name that passed the check as a string literal is replaced by a ScriptName
			// placeholder with the same value, so GetCalledScript can later read it as a
			// Placeholder.
			if(expType == "Script Name" && p.Type != Parameter.ParamType.Placeholder) {
				p = new Placeholder(Placeholder.PlaceholderType.ScriptName, ((Literal)p).Value);
			}

			// Any expected type containing "RetVar" wraps a plain variable in RetVar and records
			// it in RetVar. A later wrapped variable replaces the earlier one in that property.
			if(expType.IndexOf("RetVar") != -1 && p.Type == Parameter.ParamType.Variable) {
				Variable v = p as Variable;
				RetVar retvar = new RetVar((Variable)v);
				_textParams.Add(retvar);
				this.RetVar = retvar;
			} else {
				_textParams.Add(p);
			}

			// Conversion happens exactly when the last text slot is filled; until then _params
			// holds nothing from text parsing.
			if(_textParams.Count == _paramOrdering.Length) {
				convertTextParamsToCodeParams();
			}

			return msg;
		}

		/// <summary>
		/// Builds code order from text order: code position c takes the text parameter whose slot
		/// maps to c. With ordering [1, 0] and text [A, B], reverse is [1, 0] and _params becomes
		/// [B, A].
		/// </summary>
		public void convertTextParamsToCodeParams()
		{
			int[] reverseOrdering = calculateReverseParameterOrdering();
			for(int c=0; c<_textParams.Count; c++) {
				int newidx = reverseOrdering[c];
				_params.Add(_textParams[newidx]);
			}
		}

		/// <summary>
		/// Scans the format string for '%' and reads only the single character after it, so slots
		/// run from %0 to %9. For example, "%2 = %0 + %1" gives [2, 0, 1].
		/// </summary>
		public int[] calculateParameterOrdering()
		{
			int[] ret = new int[_paramInfo.Length-1];
			int foundIndexes = 0;
			for(int c=0; c<_paramInfo[0].Length; c++) {
				char cv = _paramInfo[0][c];
				if(cv == '%') {
					char num = _paramInfo[0][c+1];
					ret[foundIndexes++] = Int32.Parse(num.ToString());
				}
			}

			return ret;
		}

		/// <summary>
		/// Inverts _paramOrdering so that the entry at each code position holds its text position;
		/// this assumes the ordering is a permutation of 0..n-1.
		/// </summary>
		public int[] calculateReverseParameterOrdering()
		{
			int[] reverseOrdering = new int[_paramOrdering.Length];
			for(int c=0; c<_paramOrdering.Length; c++) {
				reverseOrdering[_paramOrdering[c]] = c;
			}
			return reverseOrdering;
		}

		/// <summary>
		/// Rebuilds _codeArray from scratch on each call. Layout: the command ID first, then
		/// whatever each parameter appends, then game-mode padding for two IDs.
		/// </summary>
		public virtual void compile()
		{
			_compiled = true;
			_codeArray.Clear();
			// IDs below 10 compile to an empty array, which outputToCode then skips entirely. A
			// non-numeric ID throws here.
			if(Int32.Parse(_cmdID) < 10) { return; }

			_codeArray.Add(_cmdID);
			// Command 101 is a label: the array is just the ID and the label name marked as a
			// string, and no other parameters are compiled.
			if(_cmdID == "101") {
				Label l = _params[0] as Label;
				_codeArray.Add("#STRING#" + l.Name);
				return;
			}

			foreach(Parameter p in _params) {
				p.compile(_codeArray);
			}

			// In X3TC and X3AP modes, a 1185 array shorter than 15 entries gets exactly two zeros
			// appended once; it is not filled up to 15.
			if(_cmdID == "1185") {
				if(_xdata.GameMode == GameMode.X3TC || _xdata.GameMode == GameMode.X3AP) {
					if(_codeArray.Count < 15) {
						// Add 2 additional zeroes
						_codeArray.Add("0");
						_codeArray.Add("0");
					}
				}
			}

			// Same scheme for 1384: under 13 entries in those modes, four zeros are appended once.
			if(_cmdID == "1384") {
				if(_xdata.GameMode == GameMode.X3TC || _xdata.GameMode == GameMode.X3AP) {
					if(_codeArray.Count < 13) {
						// Add 4 additional zeroes
						_codeArray.Add("0");
						_codeArray.Add("0");
						_codeArray.Add("0");
						_codeArray.Add("0");
					}
				}
			}
		}

		/// <summary>
		/// Same layout as compile, but there is no cutoff for IDs below 10, no game-mode padding,
		/// and each parameter uses its comment form.
		/// </summary>
		public virtual void compileAsComment()
		{
			_compiled = true;
			_codeArray.Clear();

			_codeArray.Add(_cmdID);
			if(_cmdID == "101") {
				// It's a label
				Label l = _params[0] as Label;
				_codeArray.Add("#STRING#" + l.Name);
				return;
			}

			foreach(Parameter p in _params) {
				p.compileAsComment(_codeArray);
			}
		}

		/// <summary>
		/// Renders the command as source text by filling the format string with each parameter's
		/// trimmed text.
		/// </summary>
		public virtual string outputToText()
		{
			// Command 112 renders as an empty line, and a label renders as its name followed by a
			// colon.
			if(_cmdID == "112") {
				return "";
			}

			if(_cmdID == "101") {
				// Label
				Parameter p = _params[0] as Parameter;
				return p.outputToText(_xdata) + ":";
			}

			string s = _paramInfo[0];
			ArrayList pstr = new ArrayList();
			int c=0;
			foreach(Parameter p in _params) {
				string ps = p.outputToText(_xdata);
				ps = ps.Trim();
				// c is the code position, so the expected type comes from the matching type entry.
				// Types that contain RetVar but are not exactly "RetVar" get " =" added after a
				// return variable or placeholder.
				string expType = _paramInfo[c+1];
				if(expType.IndexOf("RetVar") != -1 && expType != "RetVar") {
					if(p.Type == Parameter.ParamType.ReturnVariable || p.Type == Parameter.ParamType.Placeholder) {
						ps += " =";
					}
				}
				// Parameters that render as empty text are not added, so every later entry moves
				// down one slot in the replacement loop below.
				if(ps.Length > 0) {
					pstr.Add(ps);
				}
				c++;
			}
			// The slot "%c" is replaced by entry c of pstr. With format "%0 = %1 + %2" and entries
			// [$a, $b, 5], the result is "$a = $b + 5".
			for(c=0; c<pstr.Count; c++) {
				string ps = pstr[c] as string;
				s = s.Replace("%" + c, ps);
			}

			// For 1185, a "%6" slot that is still unfilled is removed together with its ", arg5="
			// prefix, so the text shows no leftover slot.
			if(CommandCode == "1185") {
				s = s.Replace(", arg5=%6", "");
			}

			return s.Trim();

		}
		/// <summary>
		/// Builds an XML fragment that alternates &lt;text&gt; and &lt;var&gt; elements: format
		/// text stays in &lt;text&gt;, and each parameter goes in its own &lt;var&gt;.
		/// </summary>
		public virtual string outputToXMLText()
		{
			if(_cmdID == "112") {
				return "";
			}

			if(_cmdID == "101") {
				// Label
				Parameter p = _params[0] as Parameter;
				// A label returns only its rendered name, without the colon used by outputToText
				// and without <text> wrapping.
				string labelName = p.outputToXMLText(_xdata);
				return labelName;
			}

			string s = _paramInfo[0];
			ArrayList pstr = new ArrayList();
			foreach(Parameter p in _params) {
				// A string's text is escaped, as the expression command escapes its operands.
				string ps = p.outputToXMLText(_xdata).Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");

				// Checks if the params should be formatted to look like return variables
				if((Object)p == (Object)_retVar || p.Type == Parameter.ParamType.ReturnVariable) {
					// An assignment target gets " =" appended, except in commands 142 and 143.
					// Jump data and jump points instead lose their last character.
					if(p.Type != Parameter.ParamType.JumpData && p.Type != Parameter.ParamType.JumpPoint) {
						if(_cmdID != "142" && _cmdID != "143") {
							ps += " =";
						}
					} else {
						ps = ps.Substring(0, ps.Length-1);
					}
				} 

				// As in outputToText, empty renderings are dropped, so later entries fill lower
				// slots.
				if(ps.Length > 0) {
					pstr.Add(ps);
				}
			}
			for(int c=0; c<pstr.Count; c++) {
				string ps = pstr[c] as string;
				// Each slot closes the current <text>, opens a <var> holding the escaped
				// parameter, and reopens <text>; the outer wrapper added below closes both ends.
				s = s.Replace("%" + c, "</text><var>" + ps + "</var><text>");
			}

			// Only the format string's own text is affected here, since parameter text was escaped
			// earlier and "->" only ever appears in the format.
			s = s.Replace("->", "  ->  ");
			return "<text>" + s + "</text>";

		}

		/// <summary>
		/// Writes one sval element of type array, whose size is the entry count and which holds one
		/// child sval per _codeArray entry.
		/// </summary>
		public virtual void outputToCode(XmlTextWriter writer)
		{
			if(_compiled == false) {
				this.compile();
			}
			// Commands whose array is empty, such as IDs below 10, write nothing at all rather
			// than an empty array.
			if(_codeArray.Count == 0) {
				// Some commands like Portrait doesn't have any params, and we don't want this cluttering the file.
				return;
			}

			writer.WriteStartElement("sval");
			writer.WriteAttributeString("type", "array");
			writer.WriteAttributeString("size", _codeArray.Count.ToString());
			foreach(string s in _codeArray) {
				writer.WriteStartElement("sval");
				// Every occurrence of the marker is removed, and the rest is written as a string
				// value.
				if(s.StartsWith("#STRING#")) {
					// hack; string
					string newval = s.Replace("#STRING#", "");
					writer.WriteAttributeString("type", "string");
					writer.WriteAttributeString("val", newval);
				} else {
					// number?
					bool isNum = true;
					for(int c=0; c<s.Length; c++) {
						char ch = s[c];
						isNum &= (ch >= '0' && ch <= '9' || ch == '-');
					}
					if(s == "-") {
						isNum = false;
					}
					if(isNum && s.Length > 0) {
						writer.WriteAttributeString("type", "int");
					} else {
						writer.WriteAttributeString("type", "string");
					}
					writer.WriteAttributeString("val", s);
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Matches the expected type name against a fixed list. For each type it accepts certain
		/// parameter kinds, and for literals it also checks the literal's data type. Names not in
		/// the list return false.
		/// </summary>
		private bool checkParameter(string expectedType, Parameter actualParameter, out string msg)
		{
			msg = "";
			// Any expected type starting with "Var" accepts a return variable before the specific
			// checks run.
			if(expectedType.StartsWith("Var") && actualParameter.Type == Parameter.ParamType.ReturnVariable) {
				return true;
			}

			if(expectedType == "Var") {
				// Must be variable
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				}
			} else if(expectedType == "Label") {
				// Must be label
				if(actualParameter.Type == Parameter.ParamType.Label) {
					return true;
				}
			} else if(expectedType == "String") {
				// Must be string literal or a constant/macro
				if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_STRING) {
						return true;
					}
				}
			} else if(expectedType == "Number") {
				// Must be number literal
				if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_INT) {
						return true;
					}
				}
			} else if(expectedType == "Script Name") {
				// For a script name, the return value is true whether or not the file exists. When
				// neither name.xml nor name.pck is found through File.Exists, which resolves
				// relative paths against the current directory, only msg is set.
				if(actualParameter.Type == Parameter.ParamType.Placeholder) {
					Placeholder p = actualParameter as Placeholder;
					if(p.PType == Placeholder.PlaceholderType.ScriptName) {
						string sname = p.Value;
						if(!File.Exists(sname + ".xml") && !File.Exists(sname + ".pck")) {
							// Script doesn't exist
							msg = "Script '" + sname + "' does not seem to exist!";
						}
						return true;
					}
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					// Our ScriptNameParser saw a literal. Literals of convention SOMETHING/SOMETHING
					// are supposed to be converted to placeholders.
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_STRING) {
						string sname = l.Value;
						if(!File.Exists(sname + ".xml") && !File.Exists(sname + ".pck")) {
							// Script doesn't exist
							msg = "Script '" + sname + "' does not seem to exist!";
						}
						return true;
					}
				}
			} else if(expectedType == "Value") {
				// "Value" accepts a parameter of any kind.
				return true;
			} else if(expectedType == "Var/Number") {
				// Must be variable or const
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_INT) {
						return true;
					}
				}
			} else if(expectedType == "Var/String") {
				// Must be variable or const
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_STRING) {
						return true;
					}
				}
			} else if(expectedType == "Var/Station") {
				// Must be variable or const
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				}
			} else if(expectedType == "Var/Ware") {
				// Must be variable or const
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_WARE) {
						return true;
					}
				}
			} else if(expectedType == "Var/Sector") {
				// Must be variable or const
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					// Besides the sector data type, two further literal data type codes are
					// accepted, as is an object-class literal whose value is exactly "SECTOR".
					if(l.DataType == Literal.DATATYPE_SECTOR || l.DataType == "64454" || l.DataType == "65544") {
						return true;
					} else if(l.DataType == Literal.DATATYPE_OBJCLASS && l.Value == "SECTOR") {
						return true;
					}
				}
			} else if(expectedType == "RetVar") {
				// Must be variable or ret var
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.ReturnVariable) {
					return true;
				}
			} else if(expectedType == "Var/Race") {
				// Must be variable or constant or literal
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_RACE) {
						return true;
					}
				}
			} else if(expectedType == "Var/Station Type") {
				// Must be variable or literal
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_WARE) {
						return true;
					}
				}
			} else if(expectedType == "Var/Stations Serial") {
				// Must be variable or literal
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_STATIONSERIAL) {
						return true;
					}
				}
			} else if(expectedType == "Var/Ship Type") {
				// Must be variable or literal
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_WARE) {
						return true;
					}
				}
			} else if(expectedType == "RefObj") {
				// Must be variable or const or ret var
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.ReturnVariable) {
					return true;
				}
			} else if(expectedType == "Var/Ship") {
				// Must be variable or const
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				}
			} else if(expectedType == "Var/Ship/Station") {
				// Must be variable or const
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				}
			} else if(expectedType == "Var/Class") {
				// Must be variable or literal
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					// Leaving this broad because objectClass != objClass2.
					return true;
				}
			} else if(expectedType == "Var/Transport Class") {
				// Must be variable or literal
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_TRANSPORTCLASS) {
						return true;
					}
				}
			} else if(expectedType.EndsWith("RetVar/IF")){
				// Must be variable or ret var or jumpdata or jumppoint
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.ReturnVariable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.JumpData) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.JumpPoint) {
					return true;
				}
			} else if(expectedType == "Var/Ship Type/Station Type") {
				// Must be variable or literal
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_WARE) {
						return true;
					}
				}
			} else if(expectedType.EndsWith("RetVar/IF/START")){
				// Must be variable or ret var or jumpdata or jumppoint
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.ReturnVariable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.JumpData) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.JumpPoint) {
					return true;
				}
			} else if(expectedType == "Relation") {
				// Must be variable or literal
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_RELATION) {
						return true;
					}
				}
			} else if(expectedType == "Object Command") {
				// Must be variable or literal
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.ReturnVariable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_OBJCOMMAND) {
						return true;
					}
				}
			} else if(expectedType == "Object Signal") {
				// Must be variable or literal
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.ReturnVariable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_OBJCOMMAND) {
						return true;
					}
				}
			} else if(expectedType == "Object Command/Signal") {
				// Must be variable or literal
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.ReturnVariable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_OBJCOMMAND) {
						return true;
					}
				}
			} else if(expectedType == "Var/Wing Command") {
				// Must be variable or literal
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.ReturnVariable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					// We may not be providing validation for this because it's too broad.
					return true;
				}
			} else if(expectedType == "Flight Retcode") {
				// Must be variable or literal
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_FLRET) {
						return true;
					}
				}
			} else if(expectedType == "Var/Ship owned by Player") {
				// Must be variable or constant
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				}
			} else if(expectedType == "Var/Station owned by Player") {
				// Must be variable or constant
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				}
			} else if(expectedType == "Var/Station/Carrier owned by Player") {
				// Must be variable or constant
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				}
			} else if(expectedType == "Var/Ship/Station owned by Player") {
				// Must be variable or constant
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				}
			} else if(expectedType == "Var/Warp Gate" || expectedType == "Var/Warpgate") {
				// Must be variable only
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				}
			} else if(expectedType == "Var/Station/Carrier") {
				// Must be variable or constant
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				}
			} else if(expectedType == "Var/Station/Carrier to dock at") {
				// Must be variable or constant
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				}
			} else if(expectedType == "Var/All Wares") {
				// Must be variable or constant
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_WARE) {
						return true;
					}
				}
			} else if(expectedType == "Var/Script Data Type") {
				// Must be variable or literal
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_DATATYP) {
						return true;
					}
				}
			} else if(expectedType == "Var/Array") {
				// Must be variable
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				}
			} else if(expectedType == "Var/Station and Resource") {
				// Must be variable, constant, or literal
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_WARE) {
						return true;
					}
				}
			} else if(expectedType == "Var/Station and Product") {
				// Must be variable, constant, or literal
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_WARE) {
						return true;
					}
				}
			} else if(expectedType == "Var/Station and Ware") {
				// Must be variable, constant, or literal
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_WARE) {
						return true;
					}
				}
			} else if(expectedType == "Var/Homebase and Resource") {
				// Must be variable, constant, or literal
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_WARE) {
						return true;
					}
				}
			} else if(expectedType == "Var/Homebase and Product") {
				// Must be variable, constant, or literal
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_WARE) {
						return true;
					}
				}
			} else if(expectedType == "Var/Homebase and Ware") {
				// Must be variable, constant, or literal
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_WARE) {
						return true;
					}
				}
			} else if(expectedType == "Var/Sector Position") {
				// Must be variable
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				}
			} else if(expectedType == "Var/Constant") {
				// Must be variable or const
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				}
			} else if(expectedType == "Var/Asteroid") {
				// Must be variable or const
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				}
			} else if(expectedType == "Var/Flying Ware") {
				// Must be variable or const
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				}
			} else if(expectedType == "Var/Jumpdrive Gate") {
				// Must be variable or const
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				}
			} else if(expectedType == "Var/Ship and Ware") {
				// Must be variable or const
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				}
			} else if(expectedType == "Var/Ware of Ship") {
				// Must be variable or const
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				}
			} else if(expectedType == "Var/Quest") {
				// Must be variable or Literal(quest)
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_QUEST) {
						return true;
					}
				}
			} else if(expectedType == "Var/Wing") {
				// Must be variable
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				}
			} else if(expectedType == "Script Reference Type") {
				// Must be variable or scriptdefine litteral
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_SCRIPTDEF) {
						return true;
					}
				}
			} else if(expectedType == "Var/Boolean") {
				// Must be variable or const (True/False)
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					Constant c = actualParameter as Constant;
					if(c.ID == "9" || c.ID == "10") {
						return true;
					}
				}
			} else if(expectedType == "Var/Wing Command") {
				// Must be variable or literal
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_WINGCMD) {
						return true;
					}
				}
			} else if(expectedType == "Var/Passenger") {
				// Must be variable 
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				}
			} else if(expectedType == "Var/Ship and Passenger") {
				// Must be variable 
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				}
			} else if(expectedType == "Var/Passenger of Ship") {
				// Must be variable 
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				}
			} else if(expectedType == "Var/Sector for Jumpdrive") {
				// Must be variable or const
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					Literal l = actualParameter as Literal;
					if(l.DataType == Literal.DATATYPE_SECTOR) {
						return true;
					}
				}
			} else if(expectedType == "Var/Fleet Commander") {
				// Must be variable or const
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				}
			} else if(expectedType == "Var/Global Parameter") {
				// Must be variable or const or literal
				if(actualParameter.Type == Parameter.ParamType.Variable) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Constant) {
					return true;
				} else if(actualParameter.Type == Parameter.ParamType.Literal) {
					return true;
				}
			}

			// Reached when no branch matched the type name or none of a matched branch's
			// conditions held.
			return false;
		}

		/// <summary>
		/// Returns the script name held in a Placeholder at a fixed code-order position that
		/// depends on the command. Call commands use position 0. Commands not listed return an
		/// empty string.
		/// </summary>
		public string GetCalledScript()
		{
			// Checked before the ID list, so a ScriptCommandCall always takes its name from its
			// first parameter.
			if(this is ScriptCommandCall) {
				ScriptCommandCall c = this as ScriptCommandCall;
				Placeholder p = c.Parameters[0] as Placeholder;
				return p.Value;
			}
			if(CommandCode == "111") {
				Placeholder p = Parameters[1] as Placeholder;
				return p.Value;
			}
			if(CommandCode == "113") {
				Placeholder p = Parameters[2] as Placeholder;
				return p.Value;
			}
			if(CommandCode == "118") {
				Placeholder p = Parameters[1] as Placeholder;
				return p.Value;
			}
			if(CommandCode == "154") {
				Placeholder p = Parameters[2] as Placeholder;
				return p.Value;
			}
			if(CommandCode == "159") {
				Placeholder p = Parameters[1] as Placeholder;
				return p.Value;
			}
			if(CommandCode == "212") {
				Placeholder p = Parameters[1] as Placeholder;
				return p.Value;
			}
			if(CommandCode == "213") {
				Placeholder p = Parameters[1] as Placeholder;
				return p.Value;
			}
			if(CommandCode == "1000") {
				Placeholder p = Parameters[0] as Placeholder;
				return p.Value;
			}
			if(CommandCode == "1001") {
				Placeholder p = Parameters[0] as Placeholder;
				return p.Value;
			}
			if(CommandCode == "1016") {
				Placeholder p = Parameters[1] as Placeholder;
				return p.Value;
			}
			if(CommandCode == "1017") {
				Placeholder p = Parameters[1] as Placeholder;
				return p.Value;
			}
			if(CommandCode == "1072") {
				Placeholder p = Parameters[2] as Placeholder;
				return p.Value;
			}
			if(CommandCode == "1088") {
				Placeholder p = Parameters[3] as Placeholder;
				return p.Value;
			}
			if(CommandCode == "1100") {
				Placeholder p = Parameters[2] as Placeholder;
				return p.Value;
			}
			if(CommandCode == "1141") {
				Placeholder p = Parameters[0] as Placeholder;
				return p.Value;
			}
			if(CommandCode == "1186") {
				Placeholder p = Parameters[2] as Placeholder;
				return p.Value;
			}
			if(CommandCode == "1339") {
				Placeholder p = Parameters[2] as Placeholder;
				return p.Value;
			}
			if(CommandCode == "1381") {
				Placeholder p = Parameters[2] as Placeholder;
				return p.Value;
			}
			if(CommandCode == "1382") {
				Placeholder p = Parameters[2] as Placeholder;
				return p.Value;
			}
			if(CommandCode == "1393") {
				Placeholder p = Parameters[2] as Placeholder;
				return p.Value;
			}
			if(CommandCode == "1398") {
				Placeholder p = Parameters[2] as Placeholder;
				return p.Value;
			}
			if(CommandCode == "1407") {
				Placeholder p = Parameters[3] as Placeholder;
				return p.Value;
			}
			if(CommandCode == "1466") {
				Placeholder p = Parameters[1] as Placeholder;
				return p.Value;
			}
			if(CommandCode == "1467") {
				Placeholder p = Parameters[1] as Placeholder;
				return p.Value;
			}
			return "";
		}

		/// <summary>
		/// The constructor that takes an ID always sets Command.
		/// </summary>
		public enum CommandType {
			Command,
			HiddenCommand,
			CallCommand,
			Expression
		};

	}
}
