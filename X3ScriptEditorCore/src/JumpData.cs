/*
 * Parameter that holds a raw jump value. compile writes the full number, while the text form looks
 * up only its low eight bits in xdata.Returns; for example, 0x1203 shows the entry keyed "3".
 */
#region Using Directives

using System.Collections;

#endregion

namespace X3_Script_Editor
{
    public class JumpData : Parameter
    {
        private long _data;

        public JumpData(long jumpdata) : base(ParamType.JumpData)
        {
            _data = jumpdata;
        }

        public override string outputToText(XData xdata)
        {
            long atom = _data & 0xFF;
            return xdata.Returns[atom.ToString()];
        }

        public override void compile(ArrayList codeArray)
        {
            codeArray.Add(_data.ToString());
        }

        public long Data
        {
            get { return _data; }
            set { _data = value; }
        }
    }
}
