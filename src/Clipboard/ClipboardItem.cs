/*
 * Holds a named diagram as a string; marked serializable so instances can be stored or copied
 * whole.
 */
using System;

namespace Common.Clipboard {
    [Serializable()]
    public class ClipboardItem {
        public String Name { get; set; }
        public String DiagramString { get; set; }

        public ClipboardItem(string name,string diaStr) {
            this.Name = name;
            this.DiagramString = diaStr;
        }
    }
}
