/*
 * Base class for script command parameters. Each parameter holds a ParamType set at construction,
 * and subclasses override the compile and text output methods. The base versions handle only the
 * Null type, which emits two zero codes or the text null; any other type emits no codes and shows
 * a question mark. A helper maps numeric datatype codes to DATATYP names.
 */
using System;
using System.Collections;

namespace X3_Script_Editor
{
	public class Parameter
	{
		public enum ParamType {Null = 0,
			Variable = 1,
			Constant = 2,
			Literal = 3,
			Label = 4,
			JumpData = 5,
			Placeholder = 6,
			ReturnVariable = 7,
			JumpPoint = 8};

		protected ParamType _type;

		public Parameter(ParamType type)
		{
			_type = type;
		}

		public ParamType Type
		{
			get{return _type;}
		}

		public virtual void compile(ArrayList codeArray)
		{
			// Only Null parameters write anything here, so a subclass of any other type must
			// override this method or it adds no codes.
			if (_type == ParamType.Null)
			{
				codeArray.Add("0");
				codeArray.Add("0");
			}
		}

		public virtual void compileAsComment(ArrayList codeArray)
		{
			// Comment compilation falls back to normal compilation unless a subclass overrides it.
			compile(codeArray);
		}

		public virtual string outputToText(XData xdata)
		{
			if (_type == ParamType.Null)
				return "null";
			else
				return "?";
		}

		public virtual string outputToXMLText(XData xdata)
		{
			return outputToText(xdata);
		}

		public string convertDatatypeToString(string dt)
		{
			// Codes not listed below are returned unchanged; for example, "23" yields "23".
			if (dt=="0")
				return "DATATYP_NULL";
			else
			if (dt=="1")
				return "DATATYP_UNKNOWN";
			else
			if (dt=="2")
				return "DATATYP_VAR";
			else
			if (dt=="3")
				return "DATATYP_CONST";
			else
			if (dt=="4")
				return "DATATYP_INT";
			else
			if (dt=="5")
				return "DATATYP_STRING";
			else
			if (dt=="6")
				return "DATATYP_SHIP";
			else
			if (dt=="7")
				return "DATATYP_STATION";
			else
			if (dt=="8")
				return "DATATYP_SECTOR";
			else
			if (dt=="9")
				return "DATATYP_WARE";
			else
			if (dt=="10")
				return "DATATYP_RACE";
			else
			if (dt=="11")
				return "DATATYP_STATIONSERIAL";
			else
			if (dt=="12")
				return "DATATYP_OBJCLASS";
			else
			if (dt=="13")
				return "DATATYP_TRANSPORTCLASS";
			else
			if (dt=="14")
				return "DATATYP_RELATION";
			else
			if (dt=="15")
				return "DATATYP_OP";
			else
			if (dt=="16")
				return "DATATYP_EXPR";
			else
			if (dt=="17")
				return "DATATYP_OBJECT";
			else
			if (dt=="18")
				return "DATATYP_OBJCOMMAND";
			else
			if (dt=="19")
				return "DATATYP_FLRET";
			else
			if (dt=="20")
				return "DATATYP_DATATYP";
			else
			if (dt=="21")
				return "DATATYP_ARRAY";
			else
			if (dt=="22")
				return "DATATYP_QUEST";
			else
			if (dt=="64454")
				return "DATATYP_SECTOR";

			return dt;
		}
	}
}
