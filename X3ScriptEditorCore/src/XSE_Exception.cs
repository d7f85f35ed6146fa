/*
 * Exception types for the editor. The two file exceptions carry only a message and an optional
 * inner exception, while XSE_ParseException also records the script line where the error was
 * found.
 */
#region Using Directives

using System;

#endregion

namespace X3_Script_Editor
{
    public class XSE_FileReadErrorException : Exception
    {
        public XSE_FileReadErrorException(string message)
            : base(message)
        {
            
        }

        public XSE_FileReadErrorException(string message, Exception e)
            : base(message, e)
        {

        }
    }

    public class XSE_FileNotFoundException : Exception
    {
        public XSE_FileNotFoundException(string message)
            : base(message)
        {

        }

        public XSE_FileNotFoundException(string message, Exception e)
            : base(message, e)
        {

        }
    }
}

namespace X3_Script_Editor
{
    /// <summary>
    /// A compile error on one line of a script; LineNumber is 0-based.
    /// </summary>
    public class XSE_ParseException : Exception
    {
        private int _lineNumber;

        public XSE_ParseException(string message, int lineNumber)
            : base(message)
        {
            // ExpressionParser passes its own lineNumber here for every error it raises.
            _lineNumber = lineNumber;
        }

        public int LineNumber
        {
            get { return _lineNumber; }
        }
    }
}
