using System.Collections.Generic;

namespace Axxon.Reporting.Plugin.Templating
{
    /// <summary>
    /// A node of an editor tree, in the shape the tree widget reads (lower-case names).
    /// </summary>
    public class SelectTreeItem2
    {
        public string id { get; set; }

        public string text { get; set; }

        public string type { get; set; }

        /// <summary>
        /// The node's flags, such as "selected".
        /// </summary>
        public Dictionary<string, bool> state { get; set; }

        public IEnumerable<SelectTreeItem2> children { get; set; }
    }
}
