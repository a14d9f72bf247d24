using Lorleno.Installer.Backend.Steps;

namespace Lorleno.Installer.Controls.StepControls.Common
{
    /// <summary>
    /// Closes LorlenoControl over CompleteStep. The XAML root derives from this class.
    /// </summary>
    public class CompleteStepControlBase : LorlenoControl<CompleteStep>
    {
        public CompleteStepControlBase() { }

        public CompleteStepControlBase(CompleteStep step) : base(step) { }
    }

    /// <summary>
    /// The last page: the outcome and, for each action that failed, its name and the reason.
    /// </summary>
    public partial class CompleteStepControl : CompleteStepControlBase
    {
        public CompleteStepControl(CompleteStep step)
            : base(step)
        {
            InitializeComponent();
        }
    }
}
