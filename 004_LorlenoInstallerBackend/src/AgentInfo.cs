/*
 * Plain data holder for an agent's name, id, root node type and version.
 */
using System;

namespace Lorleno.Installer.Backend
{
	public class AgentInfo
	{
		public string Name { get; set; }
		public string Id { get; set; }
		public string RootNodeType { get; set; }
		public Version Version { get; set; }
	}
}
