using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Threading;
using Lorleno.Installer.Backend.Steps;
using Lorleno.Installer.Controls.Windows;

namespace Lorleno.Installer.Controls.StepControls
{
    /// <summary>
    /// Closes LorlenoControl over EnvironmentStep. The parameterless constructor lets XAML create the
    /// control.
    /// </summary>
    public class EnvironmentsStepControlBase : LorlenoControl<EnvironmentStep>
    {
        public EnvironmentsStepControlBase()
        {
        }

        public EnvironmentsStepControlBase(EnvironmentStep step) : base(step)
        {
        }
    }
}
