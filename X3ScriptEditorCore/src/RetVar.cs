using System.Collections;
using System.Xml;

namespace X3_Script_Editor
{
	/// <summary>
	/// A return variable. It copies the variable's ID and name when it is constructed, so later
	/// changes to the Variable's ID or Name are not seen here.
	/// </summary>
	public class RetVar : Parameter
	{
		public Variable variable;
		private string _id;
		private string _name;
		private ScriptArgument _argument;

		public RetVar(Variable var)
			:base(ParamType.ReturnVariable)
		{
			_id = var.ID;
			_name = var.Name;
			_argument = null;
			variable = var;
		}

		//Compiles the parameter into an arraylist, used by
		//the scriptReader to create a code snippet.
		public override void compile(ArrayList codeArray)
		{
			//if we are dealing with an empty return parameter
			//empty return parameters are special in that they are intentional
			//an empty variable represents the value of 0
			if (_name == "" && _id == "0")
			{
				codeArray.Add("-2147483647");
				return;
			}

				// Compiled return variables emit only the ID, with no element-code entry in front
				// as Variable has.
				codeArray.Add(_id);

		}

		//Same as above except uses the name of the variable instead of the ID.
		//This is used when writing the script file.
		public override void compileAsComment(ArrayList codeArray)
		{
			//if we are dealing with an empty return parameter
			//empty return parameters are special in that they are intentional
			//an empty variable represents the value of 0
			if (_name == "" && _id == "0")
			{
				codeArray.Add("-2147483647");
				return;
			}

			codeArray.Add(_name);

		}

		//Outputs the variable in a form that is recognized by 
		//the script editor.
		public override string outputToText(XData xdata)
		{

			// An empty name prints nothing, so the line shows no assignment target. A null name
			// would throw here.
			if (_name.Length > 0)
			{
				return "$" + _name;
			}
			else
			{
				return "";
			}
		}

		//The name of the variable
		public string Name
		{
			get{return _name;}
			set{_name = value;}
		}

		//The ID of the variable.  Used internally by Egosoft script files.
		//No real use in the XScriptEditor unless you want to load the file.
		public string ID
		{
			get{return _id;}
			set{_id = value;}
		}

		//For internal use only.
		public ScriptArgument Argument
		{
			get{return _argument;}
			set{_argument = value;}
		}

		//Outputs the variable to the script code.
		public void outputToCode(XmlTextWriter writer)
		{
			writer.WriteStartElement("sval");
			writer.WriteAttributeString("type", "string");
			writer.WriteAttributeString("val", this.Name);
			writer.WriteEndElement();
		}
	}
}
