/*
 * Collects values grouped by page and then by id, where each entry records which file number
 * supplied it. When several files supply the same page and id, their entries end up in one list.
 * AddItem creates the inner dictionary and list on first use, and Conflicts exposes the live
 * nested dictionary.
 */
using System.Collections.Generic;

namespace X3_Script_Editor {
    public class ConflictChecker {
        private Dictionary<string, Dictionary<string, List<string>>> conflicts;
        private XData xdata;

        public ConflictChecker(XData xd) {
            xdata = xd;
            conflicts = new Dictionary<string, Dictionary<string, List<string>>>();
        }
        public Dictionary<string, Dictionary<string, List<string>>> Conflicts {
            get { return conflicts; }
        }
        public XData XData {
            get { return xdata; }
        }

        public void AddItem(string fileNum, string page, string id, string value) {
            // For example, file number "3" with value "abc" is stored as "3: abc".
            string item = fileNum + ": " + value;
            Dictionary<string, List<string>> files = null;
            if (conflicts.ContainsKey(page)) {
                files = conflicts[page];
            }
            else {
                files = new Dictionary<string,List<string>>();
                conflicts[page] = files;
            }

            // A repeated id appends to the list rather than replacing it, so every source stays
            // recorded.
            if (files.ContainsKey(id)) {
                files[id].Add(item);
            }
            else {
                files[id] = new List<string>();
                files[id].Add(item);
            }
        }
    }
}
