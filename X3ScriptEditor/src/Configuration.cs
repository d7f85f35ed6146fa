/*
 * Keeps the editor's settings as one shared key/value dictionary, read from the settings file on
 * the first Get and written back whole by Save.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace X3_Script_Editor
{
    /// <summary>
    /// The editor's settings, "key=value" lines in X3ScriptEditor.cfg beside the program. A
    /// missing file means the defaults.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Made by the first call to Get and returned by every later call, so all callers edit the
        /// same dictionary.
        /// </summary>
        private static Configuration _configuration;

        private Dictionary<string, string> _settings = new Dictionary<string, string>();
        private string _file;

        private Configuration(string file)
        {
            _file = file;
            // Set before the file is read, so the key exists even with no file; a line in the file
            // overrides it.
            _settings["syntax highlighting"] = "True";
            if (!File.Exists(file))
                return;
            foreach (string line in File.ReadAllLines(file))
            {
                int equals = line.IndexOf('=');
                // Splits at the first '=', so "a=b=c" stores "b=c" under "a"; a line with no '=',
                // or one that starts with '=', is skipped, and a repeated key keeps its last
                // value.
                if (equals > 0)
                    _settings[line.Substring(0, equals)] = line.Substring(equals + 1);
            }
        }

        public static Configuration Get()
        {
            if (_configuration == null)
                _configuration = new Configuration(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "X3ScriptEditor.cfg"));
            return _configuration;
        }

        public Dictionary<string, string> Settings
        {
            get { return _settings; }
        }

        public void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> setting in _settings)
                lines.Add(setting.Key + "=" + setting.Value);
            File.WriteAllLines(_file, lines.ToArray());
        }
    }
}
