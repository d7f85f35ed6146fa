/*
 * Represents a script constant parameter that compiles to a fixed marker code followed by its ID,
 * and shows its value in square brackets as text.
 */
using System.Collections;

namespace X3_Script_Editor
{
	public class Constant : Parameter
	{
		string _id;
		string _value;

		public Constant(string id, string val) : base(ParamType.Constant)
		{
			_id = id;
			_value = val;
		}

		public override void compile(ArrayList codeArray)
		{
			codeArray.Add("131075");
			codeArray.Add(_id);
		}

		public override string outputToText(XData xdata)
		{
			return "[" + _value + "]";
		}

		public string Value
		{
			get{return _value;}
			set{_value = value;}
		}

		public string ID
		{
			get{return _id;}
			set{_id = value;}
		}
	}
}
