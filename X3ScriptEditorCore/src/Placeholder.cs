/*
 * A command parameter that carries a raw string and a PlaceholderType, which decides how the
 * string is compiled and shown. Compiling writes the string as one code entry, preceded by
 * "131074" for CommentedVariable. The text form adds "* " for comments, "$" for commented
 * variables and return variables, and quotes for script names.
 */
#region Using Directives

using System;
using System.Collections;

#endregion

namespace X3_Script_Editor
{
    public class Placeholder : Parameter
    {
        public enum PlaceholderType
        {
            LabelLinenumber,
            CommentedVariable,
            CommentedRetVar,
            ScriptName,
            Comment,
            InfixExpression,
        }

        private PlaceholderType _ptype;
        private string _value;

        public Placeholder(PlaceholderType type, string val) 
            : base(ParamType.Placeholder)
        {
            _value = val;
            _ptype = type;
        }

        public override void compile(ArrayList codeArray)
        {
            if (_ptype == PlaceholderType.CommentedVariable)
                codeArray.Add("131074"); // Just in case this is a string comparison...

            codeArray.Add(_value);
        }

        public override string outputToText(XData xdata)
        {
            if (_ptype == PlaceholderType.Comment) // Comments
                return "* " + _value.Trim();
            if (_ptype == PlaceholderType.CommentedVariable || _ptype == PlaceholderType.CommentedRetVar) // Commented Variables
                return "$" + _value;
            if (_ptype == PlaceholderType.ScriptName) // Script names
                return "'" + _value + "'";
            return _value;
        }

        public override string outputToXMLText(XData xdata)
        {
            // Only script names change in XML: they close the surrounding var element around a
            // call element. Every other kind returns its plain text, unescaped.
            if (_ptype == PlaceholderType.ScriptName)
                return "</var><call>" + _value + "</call><var>";
            return outputToText(xdata);
        }

        public PlaceholderType PType
        {
            get { return _ptype;  }
        }

        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
