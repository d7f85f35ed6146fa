/*
 * Models a script-call command, which holds the positional parameters inherited from
 * ScriptCommand, the call's actual arguments and, optionally, the callee's formal argument
 * descriptions. Compiling writes the command ID, the positional parameters, an argument count and
 * each argument's codes into the shared code array. Text and XML output fill the _paramInfo
 * template with the positional parameters, then add a name=value pair for each argument.
 */
using System;
using System.Collections;
using System.Resources;

namespace X3_Script_Editor
{
	public class ScriptCommandCall : ScriptCommand
	{
		ArrayList _actualParams;
		/// <summary>
		/// Matched to _actualParams by position. If this list is shorter, the remaining arguments
		/// are labelled argN.
		/// </summary>
		ArrayList _formalParams;
		string _callScript;

		public ScriptCommandCall(int adjustedLineNumber, XData xdatabase) : base("102",adjustedLineNumber,xdatabase)
		{
			_cmdType = CommandType.CallCommand;
			_actualParams = new ArrayList();
			_formalParams = new ArrayList();
			_callScript = "";
		}

		public ScriptCommandCall(string scriptName, XData xdatabase) : base("102",0,xdatabase)
		{
			_cmdType = CommandType.CallCommand;
			_actualParams = new ArrayList();
			_formalParams = new ArrayList();
			_callScript = scriptName;
		}

		public ArrayList ActualParameters
		{
			get{return _actualParams;}
		}

		public ArrayList FormalParameters
		{
			get{return _formalParams;}
		}

		public void addActualParameter(Parameter p)
		{
			_actualParams.Add((Object) p);
		}

		public void addFormalParameter(ScriptArgument sa)
		{
			_formalParams.Add((Object) sa);
		}

		public override void compile()
		{
			_compiled = true;
			// Clearing first lets compile run repeatedly without piling up codes.
			_codeArray.Clear();
			_codeArray.Add(_cmdID);
			foreach (Parameter p in _params)
			{
				p.compile(_codeArray);
			}
			// The count comes before the arguments so a reader of the array knows how many entries
			// follow; two arguments give the ID, the parameter codes, "2", then the codes of both
			// arguments.
			_codeArray.Add(_actualParams.Count.ToString());
			foreach (Parameter p in _actualParams)
			{
				p.compile(_codeArray);
			}
		}

		public override void compileAsComment()
		{
			_compiled = true;
			_codeArray.Clear();
			_codeArray.Add(_cmdID);
			foreach (Parameter p in _params)
			{
				p.compileAsComment(_codeArray);
			}
			_codeArray.Add(_actualParams.Count.ToString());
			foreach (Parameter p in _actualParams)
			{
				p.compileAsComment(_codeArray);
			}
		}

		public override string outputToText()
		{
			// _paramInfo[0] is the template with %0, %1 and so on, and entry index+1 describes the
			// parameter at index.
			string retStr = _paramInfo[0];

			ArrayList paramStrings = new ArrayList();

			int index = 0;
			foreach (Parameter p in _params)
			{
				string pdata = p.outputToText(_xdata).Trim();
				string pInfo = _paramInfo[index+1];
				// Descriptors that contain RetVar but are not exactly RetVar give return-variable
				// or placeholder parameters an " =" suffix, so the line reads as an assignment.
				if ((pInfo.IndexOf("RetVar")!=-1) && (pInfo != "RetVar"))
				{
					if ((p.Type == Parameter.ParamType.ReturnVariable)
						|| (p.Type == Parameter.ParamType.Placeholder))
					{
						pdata += " =";
					}
				}

				// Empty texts are dropped, so the placeholder numbers count only the parameters
				// that are not empty.
				if (pdata.Length > 0)
				{
					paramStrings.Add(pdata);
				}
				index += 1;
			}

			for (int i=0;i<(paramStrings.Count);i++)
			{
				string valStr = paramStrings[i] as String;
				retStr = retStr.Replace("%"+i.ToString(),valStr);
			}
			for (int i = 0; i < _actualParams.Count; i++)
			{
				Parameter p = _actualParams[i] as Parameter;
				if (_formalParams.Count > i)
				{
					ScriptArgument sa = _formalParams[i] as ScriptArgument;
					retStr = retStr + " " + sa.Name + "=" + p.outputToText(_xdata) + " ";
				}
				else
				{
					retStr = retStr + " arg" + i.ToString() + "=" + p.outputToText(_xdata) + " ";
				}
			}
			
			return retStr;
		}

		public override string outputToXMLText()
		{
			string retStr = _paramInfo[0];

			ArrayList paramStrings = new ArrayList();

			foreach (Parameter p in _params)
			{
				string pdata = p.outputToXMLText(_xdata);

				if (p == _retVar)
				{
					if (p.Type != Parameter.ParamType.JumpData)
					{
						if ((_cmdID != "142") && (_cmdID != "143"))
						{
							pdata += " =";
						}
					}
					else
					{
						// For a jump-data return value, the last character of its text is removed.
						pdata = pdata.Substring(0,pdata.Length-1);
					}
				}

				if (pdata.Length > 0)
				{
					paramStrings.Add(pdata);
				}
			}

			for (int i=0;i<(paramStrings.Count);i++)
			{
				string valStr = paramStrings[i] as String;
				retStr = retStr.Replace("%"+i.ToString(),"</text><var>" + valStr + "</var><text>");
			}
			for (int i = 0; i < _actualParams.Count; i++)
			{
				Parameter p = _actualParams[i] as Parameter;
				// Argument values are escaped for XML because they are placed inside var elements.
				string value = p.outputToText(_xdata).Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
				if (_formalParams.Count > i)
				{
					ScriptArgument sa = _formalParams[i] as ScriptArgument;
					retStr = retStr + " " + sa.Description + "=</text><var>" + value + "</var><text> ";
				}
				else
				{
					retStr = retStr + " arg" + i.ToString() + "=</text><var>" + value + "</var><text> ";
				}
			}
			retStr = retStr.Replace("->","</text><var> -> </var><text>");

			return "<text>" + retStr + "</text>";
		}

		
	}
}
