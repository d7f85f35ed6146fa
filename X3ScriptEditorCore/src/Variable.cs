using System.Collections;
using System.Xml;

namespace X3_Script_Editor
{
    /// <summary>
    /// A script variable referenced by its numeric ID in compiled code and by its name in text,
    /// comments and XML output.
    /// </summary>
    public class Variable : Parameter
    {
        public int uses;
        public int declarationLine;

        private string _id;
        private string _name;
        private ScriptArgument _argument;

        public Variable(string id, string name)
            : base(ParamType.Variable)
        {
            _id = id;
            _name = name;
            _argument = null;
            uses = 0;
            // -1 marks a variable whose declaration line has not been set yet.
            declarationLine = -1;
        }

        //Compiles the parameter into an arraylist, used by
        //the scriptReader to create a code snippet.
        public override void compile(ArrayList codeArray)
        {
            // Compiled output is always a pair: this fixed element code, then the variable's ID.
            // The reader depends on that two-entry layout.
            codeArray.Add("131074");
            codeArray.Add(this.ID);
        }

        //Same as above except uses the name of the variable instead of the ID.
        //This is used when writing the script file.
        public override void compileAsComment(ArrayList codeArray)
        {
            // Keeps the same element code and entry count as compile, so both outputs line up
            // entry for entry and only the second entry differs.
            codeArray.Add("131074");
            codeArray.Add(this.Name);
        }

        //Outputs the variable in a form that is recognized by
        //the script editor.
        public override string outputToText(XData xdata)
        {
            // The "$" prefix is how the editor text marks a variable. A null Name yields just "$".
            return "$" + this.Name;

        }

        //The name of the variable
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        //The ID of the variable.  Used internally by Egosoft script files.
        //No real use in the XScriptEditor unless you want to load the file.
        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        //For internal use only.
        public ScriptArgument Argument
        {
            get { return _argument; }
            set { _argument = value; }
        }

        //Outputs the variable to the script code.
        public void outputToCode(XmlTextWriter writer)
        {
            // The variable is written by name as a string sval, so the XML output does not depend
            // on the numeric ID.
            writer.WriteStartElement("sval");
            writer.WriteAttributeString("type", "string");
            writer.WriteAttributeString("val", this.Name);
            writer.WriteEndElement();
        }

    }
}
