/*
 * Holds the credentials being entered and lists the checks they must pass.
 */
using System.Linq;
using Lorleno.Installer.Backend.Models;
using Lorleno.Installer.Backend.Requirements;

namespace Lorleno.Installer.Backend.Steps
{
    public class UserStep : Step
    {
        private readonly Credentials _credentials;

        private readonly IAgent[] _agents;

        public UserStep(Credentials credentials, IAgent[] agents)
        {
            _credentials = credentials;
            _agents = agents;
        }

        public Credentials User
        {
            get { return _credentials; }
        }

        public override string Name
        {
            get { return "USER"; }
        }

        public IRequirement[] GetPermissions()
        {
            // The password check comes first, then each agent's own requirements for the same
            // credentials, in agent order; a new list is built on each call.
            return new IRequirement[] { new UserPasswordRequirement(_credentials) }
                .Concat(_agents.SelectMany(a => a.GetUserRequirements(_credentials))).ToArray();
        }
    }
}
