/*
 * Turns one script line into an expression tree by recursive descent, then returns it as postfix
 * and infix token lists. The constructor builds a Tokeniser for the line. Parse tokenises the line
 * and copies the tokens into a working list. It drops a leading "*" token and takes a leading
 * "variable =" pair off as the return variable. The rest goes through a chain of methods, one per
 * precedence level from || down to single operands, and each level calls the next tighter one for
 * its operands. All of them consume the shared tokens list from its front through Match, so Parse
 * must run first, because it creates that list.
 */
#region

using System;
using System.Collections.Generic;

#endregion

namespace X3_Script_Editor
{
    class ExpressionParser
    {
        //
        private Tokeniser tokeniser;   // Store the tokeniser
        /// <summary>
        /// Kept only for the Line property; the tokeniser got its own copy in the constructor, so
        /// setting Line later does not change what Parse reads.
        /// </summary>
        private string line = ""; // Store the line we are parsing
        private int lineNumber = 0; // Store the linenumber
        private Token retvar; // If an assignment, the return variable

        /// <summary>
        /// Working list that the parse methods use up from the front; it holds the same Token
        /// objects as inTokens, so a change to a token's Type or Value shows in both lists.
        /// </summary>
        private List<Token> tokens;
        /// <summary>
        /// The tokeniser's full output, kept apart from tokens so ParseUnaryTerm can update or drop
        /// entries in it while tokens is being used up.
        /// </summary>
        private List<Token> inTokens;

        #region Properties
        /// <summary>
        /// Get or set the line we are parsing.
        /// </summary>
        
        public string Line
        {
            get { return this.line; }
            set { this.line = value; }
        }

        /// <summary>
        /// Get or set the linenumber used in error messages.
        /// </summary>

        public int LineNumber
        {
            get { return lineNumber; }
            set { lineNumber = value; }
        }

        /// <summary>
        /// Get the return variable, if any. Look for a value in Token.Value.
        /// </summary>

        public Token RetVar
        {
            get { return retvar; }
        }

        #endregion
        #region Constructors

        public ExpressionParser(string line, int lineNumber)
        {
            this.line = line;
            this.lineNumber = lineNumber;
            this.retvar = null;
            
            tokeniser = new Tokeniser(line, lineNumber);
        }

        #endregion

        /// <summary>
        /// Every Parse method below moves through tokens by calling this. The head token is removed
        /// only when its type matches; otherwise an XSE_ParseException names the expected and found
        /// types.
        /// </summary>
        public void Match(Token.TokenType tt)
        {
            if (tokens.Count == 0)
                throw new XSE_ParseException("Ran out of line while parsing expression! Expected: " + Token.TokenTypes[(int)tt], lineNumber);

            Token token = tokens[0];
            if (token.Type != tt)
            {
                throw new XSE_ParseException("Error in expression: expected " + Token.TokenTypes[(int)tt] + 
                    " but found " + Token.TokenTypes[(int)token.Type] + " (\"" + token.Value + "\").", lineNumber);
            }
            else
            {
                tokens.RemoveAt(0);
                return;
            }
        }

        /// <summary>
        /// fromJump marks a conditional: an assignment is then an error, and fewer than two tokens
        /// are not rejected up front. Example: "x = a + 1" sets RetVar to x and parses "a + 1"; "a
        /// + 1" with fromJump false is parsed with RetVar left null.
        /// </summary>
        public void Parse(out List<Token> postfix, out List<Token> infix, bool fromJump)
        {
            inTokens = tokeniser.Tokenise();

            tokens = new List<Token>();
            foreach (Token t in inTokens)
                tokens.Add(t);

            // ignore comments in expression
            if (inTokens.Count > 0 && inTokens[0].Value == "*")
                tokens.RemoveAt(0);

            // look for assignment. Has to be a variable first atom, and then an equals second atom. Anything else and it's not an assignent
            if (tokens.Count >= 2) // Valid assignment has at least 2 parts
            {
                Token token = tokens[0];
                // Only an UNKNOWN token (a variable) followed by EQUALS counts. Any other line of
                // two or more tokens falls through and is parsed as a plain expression.
                if (token.Type == Token.TokenType.UNKNOWN && tokens[1].Type == Token.TokenType.EQUALS)
                {
                    retvar = token;
                    tokens.RemoveAt(0); // is variable;
                    tokens.RemoveAt(0); // remove equals - it has been checked...
                    if (fromJump)
                        throw new XSE_ParseException("Expression contains both an assignment and a conditional. Did you mean to use == ?", lineNumber);
                }
            }
            else if (!fromJump) // Fewer than 2 atoms given
                throw new XSE_ParseException("Invalid expression - not a proper assignment", lineNumber);

            // Reached with an empty list after a bare "x =", or with an empty conditional.
            if (tokens.Count == 0)
                throw new XSE_ParseException("Invalid expression - missing data on right hand side", lineNumber);

            Token tree = ParseRightHandSide();

            // Parsing stops at the first token that no level accepts, such as a second comparison
            // or an unmatched ")", so anything left means the line was not one expression.
            if (tokens.Count != 0)
                throw new XSE_ParseException("Invalid expression - tokens remaining. Have you missed something out?", lineNumber);

            postfix = tree.Postfix();
            infix = tree.Infix();
        }

        // Defines the lowest level of precedence: ||

        public Token ParseRightHandSide()
        {
            // Each binary level follows this pattern: the operator token becomes the new root,
            // with the tree so far as its first child and the next operand as its second, which
            // makes the operators left-associative. Example: "a || b || c" gives OR(OR(a, b), c).
            Token token = ParseAndTerm();

            while (tokens.Count > 0 && tokens[0].Type == Token.TokenType.OR)
            {
                Token leftTree = token;
                token = tokens[0];
                token.Children.Add(leftTree);
                Match(Token.TokenType.OR);
                leftTree = ParseAndTerm();
                token.Children.Add(leftTree);
            }

            return token;
        }

        // Defines the level of precedence: &&

        public Token ParseAndTerm()
        {
            Token token = ParseBitOrTerm();

            while (tokens.Count > 0 && tokens[0].Type == Token.TokenType.AND)
            {
                Token leftTree = token;
                token = tokens[0];
                token.Children.Add(leftTree);
                Match(Token.TokenType.AND);
                leftTree = ParseBitOrTerm();
                token.Children.Add(leftTree);
            }

            return token;
        }
        // Defines the level of precedence: |

        public Token ParseBitOrTerm()
        {
            // Because ^ is parsed inside | and & inside ^, "a | b ^ c & d" groups as a | (b ^ (c &
            // d)).
            Token token = ParseBitXorTerm();

            while (tokens.Count > 0 && tokens[0].Type == Token.TokenType.BITOR)
            {
                Token leftTree = token;
                token = tokens[0];
                token.Children.Add(leftTree);
                Match(Token.TokenType.BITOR);
                leftTree = ParseBitXorTerm();
                token.Children.Add(leftTree);
            }

            return token;
        }
        // Defines the level of precedence: ^

        public Token ParseBitXorTerm()
        {
            Token token = ParseBitAndTerm();

            while (tokens.Count > 0 && tokens[0].Type == Token.TokenType.BITXOR)
            {
                Token leftTree = token;
                token = tokens[0];
                token.Children.Add(leftTree);
                Match(Token.TokenType.BITXOR);
                leftTree = ParseBitAndTerm();
                token.Children.Add(leftTree);
            }

            return token;
        }
        // Defines the level of precedence: &

        public Token ParseBitAndTerm()
        {
            Token token = ParseComparison();

            while (tokens.Count > 0 && tokens[0].Type == Token.TokenType.BITAND)
            {
                Token leftTree = token;
                token = tokens[0];
                token.Children.Add(leftTree);
                Match(Token.TokenType.BITAND);
                leftTree = ParseComparison();
                token.Children.Add(leftTree);
            }

            return token;
        }
        /// <summary>
        /// Unlike the other binary levels, this takes at most one comparison operator. So "a &lt; b
        /// &lt; c" stops after "a &lt; b", and Parse rejects the tokens that are left.
        /// </summary>
        public Token ParseComparison()
        {
            Token token = ParseAddition();

            if (tokens.Count > 0)
            {
                if (tokens[0].Type == Token.TokenType.EQ ||
                    tokens[0].Type == Token.TokenType.NEQ ||
                    tokens[0].Type == Token.TokenType.GT ||
                    tokens[0].Type == Token.TokenType.GTE ||
                    tokens[0].Type == Token.TokenType.LT ||
                    tokens[0].Type == Token.TokenType.LTE)
                {
                    Token leftTree = token;
                    token = tokens[0];
                    token.Children.Add(leftTree);
                    Match(tokens[0].Type);
                    leftTree = ParseAddition();
                    token.Children.Add(leftTree);
                }
            }


            return token;
        }

        // Defines the level of precedence: + and -
        
        public Token ParseAddition()
        {
            // Example: "a - b + c" builds PLUS(MINUS(a, b), c). This minus is binary because
            // ParseUnaryTerm only treats a minus as a prefix at the start of an operand.
            Token token = ParseMultiplication();

            while (tokens.Count > 0)
            {
                if (tokens[0].Type == Token.TokenType.PLUS || tokens[0].Type == Token.TokenType.MINUS)
                {
                    Token leftTree = token;
                    token = tokens[0];
                    token.Children.Add(leftTree);
                    Match(tokens[0].Type);
                    leftTree = ParseMultiplication();
                    token.Children.Add(leftTree);
                }
                else
                    break;
            }

            return token;
        }

        // Defines the level of precedence: *, / and MOD

        public Token ParseMultiplication()
        {
            Token token = ParseUnaryTerm();

            while (tokens.Count > 0)
            {
                if (tokens[0].Type == Token.TokenType.MULTIPLY || tokens[0].Type == Token.TokenType.DIVIDE || tokens[0].Type == Token.TokenType.MOD)
                {
                    Token leftTree = token;
                    token = tokens[0]; // replace with operator
                    token.Children.Add(leftTree); // link operator
                    Match(tokens[0].Type);
                    leftTree = ParseUnaryTerm();
                    token.Children.Add(leftTree);
                }
                else
                    break;
            }

            return token;
        }

        /// <summary>
        /// Handles one optional prefix ~, - or ! before an operand. The operand comes from
        /// ParseNode, so a second prefix right after the first, as in "!!a", is rejected there. A
        /// prefix operator that is the last token is not taken here either, and ParseNode rejects
        /// it.
        /// </summary>
        public Token ParseUnaryTerm()
        {
            Token recordedToken = null;

            if (tokens.Count > 1)
            {
                if ((tokens[0].Type == Token.TokenType.BITNEGATION) || (tokens[0].Type == Token.TokenType.MINUS)
                    || (tokens[0].Type == Token.TokenType.NOT))
                {
                    // unary negation
                    if (tokens[0].Type == Token.TokenType.MINUS)
                    {
                        // fold unary minus into the number if the token after unary minus is a number.
                        if (tokens[1].Type == Token.TokenType.NUMBER)
                        {
                            // A minus before a number is folded into the number's text instead of
                            // becoming a node: "5" becomes "-5" and "-5" becomes "5". The minus is
                            // dropped from inTokens, consumed from tokens by the Match below, and
                            // the number is returned as the leaf.
                            Token num = tokens[1];
                            if (num.Value[0] == '-')
                            {
                                num.Value = num.Value.Substring(1);
                            }
                            else
                            {
                                num.Value = "-" + num.Value;
                            }

                            inTokens.Remove(tokens[0]);
                            recordedToken = null;
                        }
                        else
                        {
                            // Any other minus becomes a UNARY_MINUS token with the value "--". The
                            // object changed in inTokens is also tokens[0], so the Match below is
                            // given UNARY_MINUS and succeeds.
                            foreach (Token t in inTokens)
                            {
                                if (object.ReferenceEquals(t, tokens[0]))
                                {
                                    t.Value = "--";
                                    t.Type = Token.TokenType.UNARY_MINUS;
                                    break;
                                }
                            }
                            recordedToken = tokens[0];

                        }

                    }
                    else
                        recordedToken = tokens[0];
                    Match(tokens[0].Type);
                }
            }
            Token token = ParseNode();
            // A prefix operator becomes a node whose only child is the operand; without one, the
            // operand is returned as it is.
            if (recordedToken != null)
                recordedToken.Children.Add(token);
            else
                recordedToken = token;

            return recordedToken;
        }

        /// <summary>
        /// Accepts one operand token as a leaf, or a parenthesised expression parsed again from the
        /// lowest precedence level, whose root is marked SubExpression. Any other token, or none at
        /// all, throws.
        /// </summary>
        public Token ParseNode()
        {
            if (tokens.Count > 0)
            {
                Token token = tokens[0];
                if (token.Type == Token.TokenType.NUMBER ||
                    token.Type == Token.TokenType.CONSTANT ||
                    token.Type == Token.TokenType.STRING ||
                    token.Type == Token.TokenType.UNKNOWN || // Variable
                    token.Type == Token.TokenType.SPECIAL ||
                    token.Type == Token.TokenType.NULL)
                {
                    Match(tokens[0].Type);
                    return token;
                }
                else if (token.Type == Token.TokenType.LBR)
                {
                    Match(Token.TokenType.LBR);
                    token = ParseRightHandSide();
                    token.SubExpression = true;
                    Match(Token.TokenType.RBR);
                    return token;
                }
                throw new XSE_ParseException("Error in expression: expected a number, [constant], 'string', {literal}, null, or (subexpression) but found " + Token.TokenTypes[(int)token.Type] + ".", lineNumber);
            }
            else
                throw new XSE_ParseException("Error in expression! Ran out of data: expected a number, [constant], 'string', {literal}, null, or (subexpression) but found end of line.", lineNumber);
        }
    }
}
