using System.Collections.Generic;

namespace X3_Script_Editor
{
    /// <summary>
    /// A two-way map of ids and names. A missing key or name gives null; setting a key again
    /// replaces its name. NameAt follows the order in which the keys were first set.
    /// </summary>
    public class DoubleDictionary
    {
        private Dictionary<string, string> _names = new Dictionary<string, string>();
        private Dictionary<string, string> _keys = new Dictionary<string, string>();
        private List<string> _order = new List<string>();

        public string this[string key]
        {
            get { return GetName(key); }
            set
            {
                string old;
                if (_names.TryGetValue(key, out old))
                {
                    if (old != null && _keys.ContainsKey(old) && _keys[old] == key)
                        _keys.Remove(old);
                }
                else
                    _order.Add(key);
                _names[key] = value;
                if (value != null)
                    _keys[value] = key;
            }
        }

        public string GetName(string key)
        {
            string name;
            return key != null && _names.TryGetValue(key, out name) ? name : null;
        }

        public string GetKey(string name)
        {
            string key;
            return name != null && _keys.TryGetValue(name, out key) ? key : null;
        }

        public bool KeyExists(string key)
        {
            return key != null && _names.ContainsKey(key);
        }

        public bool NameExists(string name)
        {
            return name != null && _keys.ContainsKey(name);
        }

        public int Count
        {
            get { return _order.Count; }
        }

        public string NameAt(int i)
        {
            return _names[_order[i]];
        }
    }
}
