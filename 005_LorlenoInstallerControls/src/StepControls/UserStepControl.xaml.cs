using Lorleno.Installer.Backend.Steps;

namespace Lorleno.Installer.Controls.StepControls
{
    /// <summary>
    /// Closes LorlenoControl over UserStep and adds only the two base constructors.
    /// </summary>
    public class UserStepControlBase : LorlenoControl<UserStep>
    {
        public UserStepControlBase() { }

        public UserStepControlBase(UserStep step) : base(step) { }
    }
}
