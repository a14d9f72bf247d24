namespace Lorleno.Sdk
{
    /// <summary>
    /// A relation between two nodes, directed from From to To.
    /// </summary>
    public class Link
    {
        public NodeRef From { get; set; }

        public NodeRef To { get; set; }

        public LinkType LinkType { get; set; }
    }

    public enum LinkType
    {
        Containment,
        Dependency,
        Communication,
        ActivatesWith,
        IsParentOf,
        Create,
        AttachTo
    }
}
