/*
 * Holds a typed constant parameter of a script command and turns it into compiled code entries,
 * editor text or XML-safe text. The constructor packs an id written as "high:low" into one integer
 * string, and getWare unpacks it again before asking XData for the ware name. The other lookups
 * (object command, wing command, sector) first check that the data type matches and return a fixed
 * message if it does not, then read XData tables keyed by the stored id.
 */
using System;
using System.Collections;

namespace X3_Script_Editor
{
    public class Literal : Parameter
    {

        public static readonly string DATATYPE_NULL = "0";
        public static readonly string DATATYPE_UNKNOWN = "1";
        public static readonly string DATATYPE_VAR = "2";
        public static readonly string DATATYPE_CONST = "3";
        public static readonly string DATATYPE_INT = "4";
        public static readonly string DATATYPE_STRING = "5";
        public static readonly string DATATYPE_SHIP = "6";
        public static readonly string DATATYPE_STATION = "7";
        public static readonly string DATATYPE_SECTOR = "8";
        public static readonly string DATATYPE_WARE = "9";
        public static readonly string DATATYPE_RACE = "10";
        public static readonly string DATATYPE_STATIONSERIAL = "11";
        public static readonly string DATATYPE_OBJCLASS = "12";
        public static readonly string DATATYPE_TRANSPORTCLASS = "13";
        public static readonly string DATATYPE_RELATION = "14";
        public static readonly string DATATYPE_OP = "15";
        public static readonly string DATATYPE_EXPR = "16";
        public static readonly string DATATYPE_OBJECT = "17";
        public static readonly string DATATYPE_OBJCOMMAND = "18";
        public static readonly string DATATYPE_FLRET = "19";
        public static readonly string DATATYPE_DATATYP = "20";
        public static readonly string DATATYPE_ARRAY = "21";
        public static readonly string DATATYPE_QUEST = "22";
        public static readonly string DATATYPE_WING = "23";
        public static readonly string DATATYPE_SCRIPTDEF = "24";
        public static readonly string DATATYPE_WINGCMD = "25";
        public static readonly string DATATYPE_PASSENGER = "26";

        private string _id;
        private string _value;
        private string _dataType;

        public Literal(string id, string val, string dataType)
            : base(ParamType.Literal)
        {
            //116:2 in script file is formatted as 7602190
            //77:0  ""                              5046272
            //77:2  ""                              5046274

            if (id.IndexOf(":") != -1)
            {
                // Only the first two parts are used; int.Parse throws if either is not a number.
                string[] args = id.Split(':');
                string support = args[0];
                string capital = args[1];
                int high = int.Parse(support);
                int low = int.Parse(capital);
                // The high part moves into the upper 16 bits and the low part is ORed into the
                // lower ones, e.g. "77:2" gives 77 * 65536 = 5046272, then | 2 = 5046274.
                int value = high << 16;
                value = value | low;
                id = value.ToString();
            }

            _id = id;
            // A null value from the constructor is stored as "?" so that the output methods get a
            // placeholder instead of null.
            if (val == null)
            {
                _value = "?";
            }
            else
            {
                _value = val;
            }
            _dataType = dataType;
        }

        /// <summary>
        /// Uses id "0" for literals where only the value and type matter.
        /// </summary>
        public Literal(string val, string dataType)
            : this("0", val, dataType)
        {
        }

        //Compiles the parameter into an arraylist, used by
        //the scriptReader to create a code snippet.
        public override void compile(ArrayList codeArray)
        {
            // Every branch appends exactly two entries: a type or element code, then the payload.
            if (_dataType == Literal.DATATYPE_INT)
            {
                codeArray.Add(_dataType);
                codeArray.Add(this.Value);
            }
            else if (_dataType == Literal.DATATYPE_STRING)
            {
                codeArray.Add(_dataType);
                // Strings are marked with the "#STRING#" prefix, while integers go in bare.
                codeArray.Add("#STRING#" + this.Value);
            }
            else if (_dataType == Literal.DATATYPE_SECTOR)
            {
                // Sectors write a fixed element code instead of their data type, and send the id
                // rather than the value.
                codeArray.Add("65544"); //Element ID for literal sector
                codeArray.Add(this.ID);
            }
            else if (_dataType == Literal.DATATYPE_DATATYP && _id == "8")
            {
                // Reached only for id "8": the entries are "20" and 65536 + 8 = 65544, the number
                // used as the sector element code above.
                codeArray.Add("20");
                int i = (int)Math.Pow(2, 16) + Convert.ToInt32(_id); //adding to high amount of 16 binary bits
                codeArray.Add(i.ToString());
            }
            else
            {
                codeArray.Add(_dataType);
                codeArray.Add(this.ID);
            }
        }

        //Outputs the variable in a form that is recognized by
        //the script editor.
        public override string outputToText(XData xdata)
        {
            string xml;
            // Integers and operators are written bare, strings in single quotes, and everything
            // else in braces, e.g. value Argon becomes {Argon}.
            if (this._dataType == "4")
            {
                xml = this.Value;
            }
            else if (_dataType == "5")
            {
                if (this.Value.IndexOf("'") != -1)
                {
                    // Each apostrophe becomes a backtick so the quoted text holds no inner quote,
                    // e.g. it's becomes 'it`s'.
                    xml = "'" + this.Value.Replace("'", "`") + "'"; //support of '-signs in a string, use a similar looking sign
                }
                else
                {
                    xml = "'" + this.Value + "'";
                }
            }
            else if (this._dataType == Literal.DATATYPE_OP)
            {
                xml = this.Value;
            }
            else xml = "{" + this.Value + "}";
            return xml;
        }


        //Outputs the variable in a form that is recognized by XML files.
        public override string outputToXMLText(XData xdata)
        {
            string txt;
            if (this._dataType == "4")
            {
                txt = this.Value;
            }
            else if (this._dataType == "5")
            {
                // Unlike the editor text, no apostrophe replacement or XML escaping is applied to
                // string values here.
                txt = "'" + this.Value +"'";
            }
            else if (this._dataType == Literal.DATATYPE_OP)
            {
                
                // Comparison and ampersand operators are turned into XML entities, e.g. "<="
                // becomes "&lt;="; other operators pass through unchanged.
                if (this.Value == "<") { txt = "&lt;";}
                else if (this.Value == ">") { txt = "&gt;";}
                else if (this.Value == "<=") { txt = "&lt;=";}
                else if (this.Value == ">=") { txt = "&gt;=";}
                else if (this.Value == "&") { txt = "&amp;"; }
                else { txt = this.Value;}
            }
            else txt = this.Value;
            return txt;
        }

        //The value of the variable, used by all types of literals
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        //The WareDataType of the literal
        public string DataType
        {
            get { return _dataType; }
            set { _dataType = value; }
        }

        //The ID of the literal.  This is usually only useful for wares (9) or sectors (8)
        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        //Warning: this is slow, and should not be called more than once or twice per line.
        //It is meant to get the proper ware name of a ware by its id.
        public string getWare(XData xdata)
        {
            if (this._dataType == Literal.DATATYPE_WARE)
            {
                // Reverses the constructor's packing: 5046274 >> 16 gives 77 and 5046274 & 0xFFFF
                // gives 2, so the lookup key is "77:2".
                int val = int.Parse(this._id);
                int high = val >> 16;
                int low = val;
                // Masking the high part removes the sign bits that the arithmetic shift copies in
                // when the id is negative.
                high &= 0xFFFF;
                low &= 0xFFFF;
                string id = high.ToString() + ":" + low.ToString();
                return xdata.getNameFromWareType(id);
            }
            return "Not a ware";
        }

        public string getObjectCommand(XData xdata)
        {
            if (this._dataType != Literal.DATATYPE_OBJCOMMAND)
            {
                return "Not an object command";
            }
            // A user-defined command with exactly one entry takes priority. Otherwise the built-in
            // ObjectCommands table is read, and the "as" cast yields null if that entry is not a
            // string.
            if (xdata.UserCommands.ContainsKey(this._id))
            {
                ArrayList arr = xdata.UserCommands[this._id] as ArrayList;
                if (arr.Count == 1)
                {
                    return arr[0] as string;
                }
            }
            return xdata.ObjectCommands[this._id] as string;
        }

        public string getWingCommand(XData xdata)
        {
            if (this._dataType != Literal.DATATYPE_WINGCMD)
            {
                return "Not a wing command";
            }
            // Follows the same priority as getObjectCommand, but uses the user and built-in wing
            // command tables.
            if (xdata.UserWingCommands.ContainsKey(this._id))
            {
                ArrayList arr = xdata.UserWingCommands[this._id] as ArrayList;
                if (arr.Count == 1)
                {
                    return arr[0] as string;
                }
            }
            return xdata.WingCommands[this._id] as string;
        }

        public string getSector(XData xdata)
        {
            if (this._dataType != Literal.DATATYPE_SECTOR)
            {
                return "Not a sector";
            }
            // Looks the sector up by the stored id string, which is the packed form if the
            // constructor got "high:low".
            return xdata.SectorNames[this._id] as string;
        }

    }
}
