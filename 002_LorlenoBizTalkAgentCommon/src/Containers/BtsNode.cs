using System;
using Lorleno.Sdk;

namespace Lorleno.BizTalk.Agent.Common.Containers
{
    /// <summary>
    /// A node of the BizTalk topology with its BizTalk GUID, where it has one, and the links that
    /// end at it.
    /// </summary>
    public class BtsNode : Node
    {
        public Guid? Guid { get; set; }

        public Link[] Links { get; set; }
    }
}
