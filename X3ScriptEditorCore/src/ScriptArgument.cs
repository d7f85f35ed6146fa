/*
 * Holds one script argument's name, type name, numeric type code and description. ToString builds
 * a readable label from these values. outputToCode writes the argument as an XML sval array of
 * size 2 that holds only the type code and the description; Name and Type are not written.
 */
using System;
using System.Xml;

namespace X3_Script_Editor {
    public class ScriptArgument {
        private string _name;
        private string _desc;
        private string _type;
        private string _typeCode;
      
        public ScriptArgument(string name, string type, string typeCode, string desc) {
            Name = name;
            Type = type;
            TypeCode = typeCode;
            Description = desc;
        }

        public string Name {
            get { return _name; }
            set { _name = value; }
        }

        public string Description {
            get { return _desc; }
            set { _desc = value; }
        }

        public string Type {
            get { return _type; }
            set { _type = value; }
        }

        public string TypeCode {
            get { return _typeCode; }
            set { _typeCode = value; }
        }

        public override string ToString() {
            // Reads Length on _desc, so the description must not be null. An empty one drops the
            // dash suffix, giving for example "count (Number)".
            if (_desc.Length > 0) {
                return _name + " (" + _type + ") - " + _desc;
            }
            else {
                return _name + " (" + _type + ")";
            }
        }

        /// <summary>
        /// Writes a self-contained sval element into whatever element the writer currently has
        /// open, so callers place it by the writer's position.
        /// </summary>
        public void outputToCode(XmlTextWriter writer) {
            writer.WriteStartElement("sval");
            writer.WriteAttributeString("type", "array");
            // The size must match the two child sval elements written below (int code, then string
            // description); adding or removing one means updating this.
            writer.WriteAttributeString("size", "2");
            writer.WriteStartElement("sval");
            writer.WriteAttributeString("type", "int");
            writer.WriteAttributeString("val", _typeCode);
            writer.WriteEndElement();
            writer.WriteStartElement("sval");
            writer.WriteAttributeString("type", "string");
            writer.WriteAttributeString("val", _desc);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }
}
