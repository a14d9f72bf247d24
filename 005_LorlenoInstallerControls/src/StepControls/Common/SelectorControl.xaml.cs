using Lorleno.Installer.Backend;
using Lorleno.Installer.Backend.Steps;

namespace Lorleno.Installer.Controls.StepControls.Common
{
    /// <summary>
    /// Closes LorlenoControl over SelectorStep. The XAML root derives from this class.
    /// </summary>
    public class SelectorControlBase : LorlenoControl<SelectorStep>
    {
        public SelectorControlBase() { }

        public SelectorControlBase(SelectorStep step) : base(step) { }
    }

    /// <summary>
    /// First step when the agent is already installed: shows what is installed and lets the user
    /// install it again or uninstall it.
    /// </summary>
    public partial class SelectorControl : SelectorControlBase
    {
        private readonly Settings _settings;

        public SelectorControl(SelectorStep step, Settings settings)
            : base(step)
        {
            _settings = settings;
            InitializeComponent();
        }

        public string InstalledText
        {
            get
            {
                return string.Format("{0} {1} is installed on this computer{2}.", _settings.ProductName, Step.Version,
                    Step.IsCorrupted ? " and its configuration is damaged" : string.Empty);
            }
        }

        /// <summary>
        /// 0 to install again, 1 to uninstall.
        /// </summary>
        public int GetSelectedOption()
        {
            return _installOption.IsChecked == true ? 0 : 1;
        }
    }
}
