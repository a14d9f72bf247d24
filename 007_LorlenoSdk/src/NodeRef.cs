using System.Collections.Generic;

namespace Lorleno.Sdk
{
    /// <summary>
    /// The key of a node: its type and the parts that identify it within the type, such as
    /// "bts-guid" or "bts-id".
    /// </summary>
    public class NodeRef
    {
        public string NodeType { get; set; }

        public Dictionary<string, string> Parts { get; set; }
    }
}
