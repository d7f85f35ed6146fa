using System;
using System.Collections;

namespace X3_Script_Editor
{
    public class JumpPoint : Parameter
    {
        /// <summary>
        /// The jump has two views. JumpDestination is a line index, and JumpData is the raw value
        /// that also carries the extra high bits.
        /// </summary>
        private String _jumpCommand; //The instruction text corresponding to the jump command
        //The Line IDs are ints from 0 to Script.ScriptLineCount-1, so use the bottom bits for the actual ID.
        //The upper bits are sometimes used for miscellaneous data, but this is still uncertain.
        private int _jumpDestination;
        private long _jumpData;

        public JumpPoint(string jumpCommand)
            : base(ParamType.JumpPoint)
        {
            _jumpCommand = jumpCommand;
        }

        public string JumpCommand
        {
            get { return _jumpCommand; }
        }

        //The line we're jumping to. Note that this is interpreted
        //as the lower 16 bits of the data parameter.
        public int JumpDestination
        {
            get { return _jumpDestination; }
            set { _jumpDestination = value; }
        }

        //Different from jumpDestination; includes other information in the higher 16 bits.
        public long JumpData
        {
            get { return _jumpData; }
            set { _jumpData = value; }
        }

        /// <summary>
        /// The trailing space separates the jump text from whatever is appended after it.
        /// </summary>
        public override string outputToText(XData xdata)
        {
            return String.Concat(_jumpCommand, " ");
        }

        /// <summary>
        /// Only JumpData is compiled. Setting JumpDestination alone does not change the output, so
        /// JumpData must be kept in step with the destination line.
        /// </summary>
        public override void compile(ArrayList codeArray)
        {
            codeArray.Add(_jumpData.ToString());
        }
    }
}
