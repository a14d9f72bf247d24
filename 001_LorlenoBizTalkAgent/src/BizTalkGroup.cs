namespace Lorleno.BizTalk.Agent
{
    /// <summary>
    /// A BizTalk group, known by its name as its group setting in WMI gives it.
    /// </summary>
    public class BizTalkGroup
    {
        public string Name { get; set; }
    }
}
