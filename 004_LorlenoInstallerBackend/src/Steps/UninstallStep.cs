/*
 * The final step, which runs each agent's uninstaller actions and reports the outcome.
 */
using System;
using System.Linq;

namespace Lorleno.Installer.Backend.Steps
{
    public class UninstallStep : ActionStep
    {
        /// <summary>
        /// The base step gets its actions by asking each agent's installer for its uninstall list.
        /// </summary>
        public UninstallStep(IAgent[] agents)
            : base(agents, a => a.Installer.GetUninstallerActions())
        { }

        public override string ActionName
        {
            get { return "UNINSTALL"; }
        }

        public override string Title
        {
            get { return GetProductName() + " Uninstaller"; }
        }

        public override bool IsFinalStep
        {
            get { return true; }
        }

        protected override string GetCompleteMessage(bool isSuccessful)
        {
            // With agents Web and Sql this gives "Web Agent, Sql Agent were successfully
            // uninstalled from this computer."; with a single agent it uses "was".
            return String.Format(
                isSuccessful
                    ? "{0} {1} successfully uninstalled from this computer."
                    : "{0} {1} uninstalled with errors:"
                , String.Join(", ", this.Agents.Select(a => a.AgentInfo.Name + " Agent"))
                , this.Agents.Count() > 1 ? "were" : "was"
            );
        }
    }
}
