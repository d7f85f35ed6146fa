/*
 * A script command with ID "104" that holds an expression. RetVar is the target (a return
 * variable, placeholder or jump data), _params holds the operands, and _operaxes holds an optional
 * operator list. Each operax is a numeric string: a negative one refers to an operand, with -1 - n
 * picking _params[n], and a non-negative one is an operator code named by operatorConverter.
 * compile writes RetVar, the operands, then the operax count and list. The comment and text forms
 * walk the operax list in order, and when it is empty the text forms print the operands in stored
 * order.
 */
#region Using Directives

using System;
using System.Text;
using System.Collections;

#endregion

namespace X3_Script_Editor
{
    public class ScriptCommandExpression : ScriptCommand
    {
        /// <summary>
        /// Entries must be numeric strings, because Int32.Parse in the output methods throws
        /// FormatException on anything else.
        /// </summary>
        protected ArrayList _operaxes;


        #region Constructors

        public ScriptCommandExpression(int adjustedLineNumber, XData xdatabase)
            : base("104", adjustedLineNumber, xdatabase)
        {
            _operaxes = new ArrayList();
            _cmdType = CommandType.Expression;
        }

        public ScriptCommandExpression(XData xdatabase)
            : this(0, xdatabase)
        { }

        #endregion

        public void addOperax(string operax)
        {
            _operaxes.Add(operax);
        }

        public ArrayList Operaxes
        {
            get { return _operaxes; }
            set { _operaxes = value; }
        }

        public override void compile()
        {
            _compiled = true;
            _codeArray.Clear();

            _codeArray.Clear();
            _codeArray.Add("104");
            this.RetVar.compile(_codeArray);
            // Operand count, then the operands; the operax count and list follow only when there
            // are operaxes.
            _codeArray.Add(_params.Count.ToString());
            foreach (Parameter param in _params)
                param.compile(_codeArray);

            if (_operaxes.Count > 0) // Prefix expression used
            {
                _codeArray.Add(_operaxes.Count.ToString());
                foreach (string str in _operaxes)
                    _codeArray.Add(str);
            }
        }

        public override void compileAsComment()
        {
            _compiled = true;
            _codeArray.Clear();

            _codeArray.Clear();
            _codeArray.Add("104");
            this.RetVar.compileAsComment(_codeArray);
            // Here the operax list alone describes the expression. Each operand reference compiles
            // its parameter as a comment, and each operator code is written after a "15" entry. So
            // "-1", "11", "-2" becomes param 0, "15", "11", param 1.
            _codeArray.Add(_operaxes.Count.ToString());
            foreach (string str in _operaxes)
            {
                if (Int32.Parse(str) < 0)
                {
                    // Example: "-1" selects _params[0] and "-3" selects _params[2].
                    Parameter param = _params[-1 - Int32.Parse(str)] as Parameter;
                    param.compileAsComment(_codeArray);
                }
                else
                {
                    // operator, just compile it
                    _codeArray.Add("15");
                    _codeArray.Add(str);
                }
            }
        }

        public override string outputToText()
        {
            StringBuilder strbuilder = new StringBuilder();
            // " = " is added only when RetVar is a return variable or a placeholder; other kinds,
            // such as jump data, print their own text in front of the expression.
            if (this.RetVar.Type == Parameter.ParamType.ReturnVariable || this.RetVar.Type == Parameter.ParamType.Placeholder)
                strbuilder.Append(this.RetVar.outputToText(_xdata) + " = "); // param on RHS
            else
                strbuilder.Append(this.RetVar.outputToText(_xdata));

            if (_operaxes.Count == 0)
            {
                // we're done
                foreach (Parameter param in _params)
                    strbuilder.Append(param.outputToText(_xdata) + " ");
            }
            else
            {
                // prefix math used
                foreach (string atom in _operaxes)
                {
                    if (Int32.Parse(atom) < 0) // then it's an index of params
                    {
                        Parameter param = _params[-1 - Int32.Parse(atom)] as Parameter;
                        strbuilder.Append(param.outputToText(_xdata) + " ");
                    }
                    else if (atom.StartsWith("655")) // Placeholders, eg: Unary Operators / variables
                        strbuilder.Append(operatorConverter(atom, false));
                    else
                        strbuilder.Append(operatorConverter(atom, false) + " ");
                }
            }

            return strbuilder.ToString();
        }

        public override string outputToXMLText()
        {
            StringBuilder strbuilder = new StringBuilder();
            // Here " = " is left out only when RetVar is JumpData or JumpPoint.
            if (this.RetVar.Type == Parameter.ParamType.JumpData || this.RetVar.Type == Parameter.ParamType.JumpPoint)
                strbuilder.Append("<var>" + this.RetVar.outputToXMLText(_xdata) + "</var><text>");
            else
                strbuilder.Append("<var>" + this.RetVar.outputToXMLText(_xdata) + " = </var><text>");

            if (_operaxes.Count == 0)
            {
                // we're done
                foreach (Parameter param in _params)
                    strbuilder.Append(param.outputToXMLText(_xdata));
            }
            else
            {
                strbuilder.Append("</text><var>");
                // prefix math used
                foreach (string atom in _operaxes)
                {
                    if (Int32.Parse(atom) < 0) // then it's an index of params
                    {
                        Parameter param = _params[-1 - Int32.Parse(atom)] as Parameter;
                        string temp = param.outputToXMLText(_xdata);
                        // & is replaced first so that the & in the entities added next is not
                        // escaped again.
                        if (temp.Contains("<") || temp.Contains(">") || temp.Contains("&"))
                        {
                            temp = temp.Replace("&", "&amp;");
                            temp = temp.Replace("<", "&lt;");
                            temp = temp.Replace(">", "&gt;");
                        }
                        strbuilder.Append(temp + " ");
                    }
                    else
                        strbuilder.Append(operatorConverter(atom, true) + " ");
                }
                strbuilder.Append("</var><text>");
            }
            strbuilder.Append("</text>");

            return strbuilder.ToString();
        }
        
        /// <summary>
        /// Maps an operator code to its symbol, XML-escaped when xml is true. 65554 to 65556 give
        /// the unary ~, - and !, and any code not listed gives "?".
        /// </summary>
        private string operatorConverter(string op, bool xml)
        {
            // Binary conditionals
            if (op == "0")
                return "==";
            if (op == "1")
                return "!=";
            if (op == "2")
                return xml ? "&gt;" : ">";
            if (op == "3")
                return xml ? "&lt;" : "<";
            if (op == "4")
                return xml ? "&gt;=" : ">=";
            if (op == "5")
                return xml ? "&lt;=" : "<=";
            // Bitwise operators
            if (op == "6")
                return xml ? "&amp;" : "&";
            if (op == "7")
                return "|";
            if (op == "8")
                return "^";
            // Logical operators
            if (op == "9")
                return "AND";
            if (op == "10")
                return "OR";
            // Decimal operators
            if (op == "11")
                return "+";
            if (op == "12")
                return "-";
            if (op == "13")
                return "*";
            if (op == "14")
                return "/";
            if (op == "15")
                return "MOD";
            if (op == "16")
                return "(";
            if (op == "17")
                return ")";
            if (op == "18")
                return "~";
            if (op == "20")
                return "!";

            // Unary Operators
            if (op == "65554") // above 65536+18
                return "~";
            if (op == "65555") // above 65536+19
                return "-";
            if (op == "65556")
                return "!";

            return "?"; // unknown
        }
    }
}
