/*
 * Describes a system with its ids, version and an optional node, plus a shared entry that stands
 * for creating a new system.
 */
namespace Lorleno.Installer.Backend.Models
{
    public class SystemModel
    {
        #region Constructors

        public SystemModel()
        {
            // -1 marks a model whose Id was never set, while NewSystem uses 0.
            Id = -1;
        }

        #endregion

        #region Properties

        public string AgentId { get; set; }
        
        public long GroupId { get; set; }

        public long Id { get; set; }
 
        public int MajorVersion { get; set; }

        public int MinorVersion { get; set; }

        public string Name { get; set; }

        public Node Node { get; set; }

        private static SystemModel _newSystem;
        public static SystemModel NewSystem
        {
            get
            {
                // Created on first read and then shared by every caller.
                if (_newSystem == null)
                {
                    _newSystem = new SystemModel(){Id = 0, Name = "Create a new system"};
                }
                return _newSystem;
            }
        }

        #endregion

        #region Methods

        public override string ToString()
        {
            // A node adds its name in parentheses with no space, so Billing with node SRV01 prints
            // as Billing(SRV01).
            return Name + (Node != null ? "(" + Node.Name + ")" : string.Empty);
        }

        #endregion
    }
}
