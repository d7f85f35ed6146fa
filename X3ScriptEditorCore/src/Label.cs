/*
 * A named jump target used as a command parameter. It compiles to its adjusted line number, and to
 * its name when compiled as a comment or shown as text; the XML form adds a colon after the name.
 */
#region

using System.Collections;

#endregion

namespace X3_Script_Editor
{
    public class Label : Parameter
    {
        private string _name;
        private int _lineNumber;
        private int _adjustedLineNumber;

        public Label(string name, int adjustedLineNumber)
            : base(ParamType.Label)
        {
            _name = name;
            // Stays -1 until LineNumber is set; nothing in this class reads it, and compile uses
            // only the adjusted number.
            _lineNumber = -1;
            _adjustedLineNumber = adjustedLineNumber;
        }

        public override void compile(ArrayList codeArray)
        {
            codeArray.Add(_adjustedLineNumber.ToString());
        }

        public override void compileAsComment(ArrayList codeArray)
        {
            codeArray.Add(_name);
        }

        public override string outputToText(XData xdata)
        {
            return _name;
        }

        public override string outputToXMLText(XData xdata)
        {
            return "<var>" + _name + "</var><text>:</text>";
        }

        #region Properties

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int LineNumber
        {
            get { return _lineNumber; }
            set { _lineNumber = value; }
        }

        public int AdjustedLineNumber
        {
            get { return _adjustedLineNumber; }
            set { _adjustedLineNumber = value; }
        }

        #endregion
    }
}
