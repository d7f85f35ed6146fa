using System.Collections.Generic;

namespace X3_Script_Editor
{
    /// <summary>
    /// One atom of an expression, and after parsing a node of its tree: an operator token holds
    /// its operands as Children.
    /// </summary>
    public class Token
    {
        public enum TokenType
        {
            UNKNOWN, EQUALS, OR, AND, BITOR, BITXOR, BITAND, EQ, NEQ, GT, GTE, LT, LTE, PLUS, MINUS,
            MULTIPLY, DIVIDE, MOD, BITNEGATION, NOT, UNARY_MINUS, NUMBER, CONSTANT, STRING, SPECIAL,
            NULL, LBR, RBR, OPERAND
        }

        /// <summary>
        /// A readable name for each TokenType, in the same order.
        /// </summary>
        public static string[] TokenTypes = {
            "variable", "=", "OR", "AND", "|", "^", "&", "==", "!=", ">", ">=", "<", "<=", "+", "-",
            "*", "/", "MOD", "~", "!", "unary -", "number", "[constant]", "'string'", "{literal}",
            "null", "(", ")", "operand"
        };

        private TokenType _type;
        private string _value;
        private List<Token> _children = new List<Token>();
        private bool _subExpression;

        public Token(TokenType type, string value)
        {
            _type = type;
            _value = value;
        }

        public TokenType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public List<Token> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// Set on the root of a bracketed part, so Infix can put its brackets back.
        /// </summary>
        public bool SubExpression
        {
            get { return _subExpression; }
            set { _subExpression = value; }
        }

        public bool isOperand()
        {
            return _type == TokenType.OPERAND || _type == TokenType.UNKNOWN || _type == TokenType.NUMBER
                || _type == TokenType.CONSTANT || _type == TokenType.STRING || _type == TokenType.SPECIAL
                || _type == TokenType.NULL;
        }

        /// <summary>
        /// The tree in post-order, the tokens themselves. The parser reads a variable as UNKNOWN;
        /// here it becomes the OPERAND the compiler looks for.
        /// </summary>
        public List<Token> Postfix()
        {
            List<Token> result = new List<Token>();
            foreach (Token child in _children)
                result.AddRange(child.Postfix());
            if (_type == TokenType.UNKNOWN)
                _type = TokenType.OPERAND;
            result.Add(this);
            return result;
        }

        /// <summary>
        /// The tree in text order, with new bracket tokens around each sub-expression.
        /// </summary>
        public List<Token> Infix()
        {
            List<Token> result = new List<Token>();
            if (_subExpression)
                result.Add(new Token(TokenType.LBR, "("));
            if (_children.Count == 2)
            {
                result.AddRange(_children[0].Infix());
                result.Add(this);
                result.AddRange(_children[1].Infix());
            }
            else
            {
                result.Add(this);
                foreach (Token child in _children)
                    result.AddRange(child.Infix());
            }
            if (_subExpression)
                result.Add(new Token(TokenType.RBR, ")"));
            return result;
        }
    }
}
