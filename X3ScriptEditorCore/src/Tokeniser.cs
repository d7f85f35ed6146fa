/*
 * Scans one expression line left to right with a single index, emitting one Token per lexeme and
 * skipping whitespace, with the first character of each lexeme choosing the branch. Variables stay
 * UNKNOWN with their text intact, quoted strings lose their quotes and escaping backslashes, and
 * bracketed constants and brace literals keep their delimiters. Letter runs must be one of a fixed
 * set of keywords. An unknown word or character, or an unclosed bracket, brace or quote, throws
 * XSE_ParseException carrying the stored line number.
 */
using System.Collections.Generic;

namespace X3_Script_Editor
{
    /// <summary>
    /// Splits an expression line into tokens: $variables (left UNKNOWN for the parser), numbers,
    /// [constants], 'strings', {literals}, null, brackets and the operators the compiler knows.
    /// </summary>
    public class Tokeniser
    {
        private string _line;
        /// <summary>
        /// Used only in exception messages, so errors report the caller's line.
        /// </summary>
        private int _lineNumber;

        public Tokeniser(string line, int lineNumber)
        {
            _line = line;
            _lineNumber = lineNumber;
        }

        /// <summary>
        /// Returns tokens in source order, so an empty or all-whitespace line gives an empty list;
        /// Tokenise holds no state beyond the line and can be called again.
        /// </summary>
        public List<Token> Tokenise()
        {
            List<Token> tokens = new List<Token>();
            int i = 0;
            while (i < _line.Length)
            {
                char c = _line[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                    continue;
                }

                int start = i;
                if (c == '$')
                {
                    i++;
                    // Letters, digits, underscores and dots all extend the name, so "$a.b_1" is
                    // one token, kept with its leading '$'.
                    while (i < _line.Length && (char.IsLetterOrDigit(_line[i]) || _line[i] == '_' || _line[i] == '.'))
                        i++;
                    tokens.Add(new Token(Token.TokenType.UNKNOWN, _line.Substring(start, i - start)));
                }
                else if (char.IsDigit(c))
                {
                    // Only digits are consumed, so "3.5" yields NUMBER "3" and then throws on '.',
                    // and "-5" becomes MINUS followed by NUMBER.
                    while (i < _line.Length && char.IsDigit(_line[i]))
                        i++;
                    tokens.Add(new Token(Token.TokenType.NUMBER, _line.Substring(start, i - start)));
                }
                else if (c == '[' || c == '{')
                {
                    char close = c == '[' ? ']' : '}';
                    // Takes the first closing delimiter at or after the opener with no nesting, so
                    // "[a[b]]" ends at the first ']' and the leftover ']' then throws as an
                    // unknown character.
                    int end = _line.IndexOf(close, i);
                    if (end < 0)
                        throw new XSE_ParseException("Missing " + close + " in expression", _lineNumber);
                    i = end + 1;
                    tokens.Add(new Token(c == '[' ? Token.TokenType.CONSTANT : Token.TokenType.SPECIAL, _line.Substring(start, i - start)));
                }
                else if (c == '\'')
                {
                    System.Text.StringBuilder s = new System.Text.StringBuilder();
                    i++;
                    while (i < _line.Length && _line[i] != '\'')
                    {
                        // A backslash before a quote is dropped and the quote kept, so 'it\'s'
                        // yields it's; any other backslash is appended as it stands.
                        if (_line[i] == '\\' && i + 1 < _line.Length && _line[i + 1] == '\'')
                            i++;
                        s.Append(_line[i++]);
                    }
                    // Reaching the end means no closing quote was found.
                    if (i >= _line.Length)
                        throw new XSE_ParseException("Missing closing ' in expression", _lineNumber);
                    // Steps past the closing quote, which is not part of the token text.
                    i++;
                    tokens.Add(new Token(Token.TokenType.STRING, s.ToString()));
                }
                else if (char.IsLetter(c))
                {
                    // Only letters are consumed, so "AND1" splits into AND and NUMBER "1";
                    // matching is case-sensitive, so "and" throws while "mod" and "MOD" are both
                    // accepted.
                    while (i < _line.Length && char.IsLetter(_line[i]))
                        i++;
                    string word = _line.Substring(start, i - start);
                    if (word == "AND")
                        tokens.Add(new Token(Token.TokenType.AND, word));
                    else if (word == "OR")
                        tokens.Add(new Token(Token.TokenType.OR, word));
                    else if (word == "mod" || word == "MOD")
                        tokens.Add(new Token(Token.TokenType.MOD, word));
                    else if (word == "null")
                        tokens.Add(new Token(Token.TokenType.NULL, word));
                    else
                        throw new XSE_ParseException("Unknown word in expression: " + word, _lineNumber);
                }
                else
                {
                    // The two-character lookahead needs a following character; at the end of the
                    // line the empty string matches no pair and falls through to the
                    // single-character switch.
                    string two = i + 1 < _line.Length ? _line.Substring(i, 2) : "";
                    Token.TokenType type;
                    if (two == "==") type = Token.TokenType.EQ;
                    else if (two == "!=") type = Token.TokenType.NEQ;
                    else if (two == ">=") type = Token.TokenType.GTE;
                    else if (two == "<=") type = Token.TokenType.LTE;
                    else
                    {
                        // A null here marks a one-character operator, so the advance below moves
                        // by one: "<=" gives LTE and moves two, while "<5" gives LT and then
                        // NUMBER.
                        two = null;
                        switch (c)
                        {
                            case '=': type = Token.TokenType.EQUALS; break;
                            case '>': type = Token.TokenType.GT; break;
                            case '<': type = Token.TokenType.LT; break;
                            case '&': type = Token.TokenType.BITAND; break;
                            case '|': type = Token.TokenType.BITOR; break;
                            case '^': type = Token.TokenType.BITXOR; break;
                            case '+': type = Token.TokenType.PLUS; break;
                            case '-': type = Token.TokenType.MINUS; break;
                            case '*': type = Token.TokenType.MULTIPLY; break;
                            case '/': type = Token.TokenType.DIVIDE; break;
                            case '%': type = Token.TokenType.MOD; break;
                            case '~': type = Token.TokenType.BITNEGATION; break;
                            case '!': type = Token.TokenType.NOT; break;
                            case '(': type = Token.TokenType.LBR; break;
                            case ')': type = Token.TokenType.RBR; break;
                            default:
                                throw new XSE_ParseException("Unknown character in expression: " + c, _lineNumber);
                        }
                    }
                    i += two == null ? 1 : 2;
                    // The token text is the operator as written, taken from start to the new
                    // index.
                    tokens.Add(new Token(type, _line.Substring(start, i - start)));
                }
            }
            return tokens;
        }
    }
}
