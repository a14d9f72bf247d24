/*
 * Describes a node by name and type; SystemId links it to a SystemModel Id.
 */
namespace Lorleno.Installer.Backend.Models
{
    public class Node
    {
        #region Properties

        public string Name { get; set; }

        public long SystemId { get; set; }

        public string Type { get; set; }

        #endregion
    }
}
