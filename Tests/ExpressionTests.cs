/*
 * Parses single script lines with ExpressionParser and checks the postfix and infix token lists it
 * returns, how unary minus is handled, and the line number carried by a parse error. Join turns a
 * token list into its values separated by spaces, so a whole list can be compared as one string.
 */
using System.Collections.Generic;
using System.Linq;
using X3_Script_Editor;
using Xunit;

namespace Tests
{
    public class ExpressionTests
    {
        static string Join(List<Token> tokens)
        {
            return string.Join(" ", tokens.Select(t => t.Value));
        }

        [Fact]
        public void PrecedenceBracketsAndVariables()
        {
            ExpressionParser parser = new ExpressionParser("$a = ( $b + 1 ) * 2 - 3 / $c", 0);
            List<Token> postfix, infix;
            parser.Parse(out postfix, out infix, false);

            Assert.Equal("$a", parser.RetVar.Value);
            // Brackets and precedence decide the order: $b + 1 first, then * 2, then 3 / $c, and
            // the subtraction last.
            Assert.Equal("$b 1 + 2 * 3 $c / -", Join(postfix));
            Assert.Equal("( $b + 1 ) * 2 - 3 / $c", Join(infix));
            // the compiler takes variables as operands
            Assert.Equal(Token.TokenType.OPERAND, postfix[0].Type);
            Assert.Equal(Token.TokenType.OPERAND, postfix[6].Type);
        }

        [Fact]
        public void UnaryMinusFoldsIntoNumbersAndWrapsOthers()
        {
            List<Token> postfix, infix;
            new ExpressionParser("$a = 2 * -3", 0).Parse(out postfix, out infix, false);
            // A minus in front of a number literal becomes part of that number.
            Assert.Equal("2 -3 *", Join(postfix));

            // With the last argument true and no assignment, the whole line is the expression. The
            // escaped quote comes back unescaped, and the string token holds no quotes.
            new ExpressionParser("-$b == [TRUE] AND 'it\\'s' != {Argon Prime}", 0).Parse(out postfix, out infix, true);
            // A minus in front of a variable becomes its own "--" token after the operand.
            Assert.Equal("$b -- [TRUE] == it's {Argon Prime} != AND", Join(postfix));
            Assert.Equal(Token.TokenType.UNARY_MINUS, postfix[1].Type);
        }

        [Fact]
        public void UnknownCharacterGivesTheLine()
        {
            XSE_ParseException e = Assert.Throws<XSE_ParseException>(() =>
            {
                List<Token> postfix, infix;
                // The line number given to the constructor, 7, is carried into the exception.
                new ExpressionParser("$a = 1 # 2", 7).Parse(out postfix, out infix, false);
            });
            Assert.Equal(7, e.LineNumber);
        }
    }
}
