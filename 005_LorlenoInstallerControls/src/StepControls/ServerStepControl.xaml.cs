/*
 * Collects a server name and account credentials for ServerStep. Both text fields go through
 * RegisterBinding, and the password is copied from the PasswordBox on each change. Leaving the
 * page asks the step to check the user and puts any returned error on the property that error
 * names.
 */
using System.Windows;
using System.Windows.Controls;
using Lorleno.Installer.Backend.Models;
using Lorleno.Installer.Backend.Steps;

namespace Lorleno.Installer.Controls.StepControls
{
    public class ServerStepControlBase : LorlenoControl<ServerStep>
    {
        public ServerStepControlBase() { }

        public ServerStepControlBase(ServerStep step) : base(step) { }
    }

    /// <summary>
    /// Interaction logic for ServerStepControl.xaml
    /// </summary>
    public partial class ServerStepControl : ServerStepControlBase
    {
        public ServerStepControl() : base() { }

        public ServerStepControl(ServerStep step)
            : base(step)
        {
            InitializeComponent();

            RegisterBinding("ServerName", _serverNameBox, TextBox.TextProperty, true);
            RegisterBinding("LorlenoAccountName", _userNameBox, TextBox.TextProperty, true);
        }

        public string ServerName
        {
            get => Step.ServerName;
            set
            {
                Step.ServerName = value;
                RaisePropertyChanged("ServerName");
            }
        }

        public string LorlenoAccountName
        {
            get => Step.LorlenoAccountName;
            set
            {
                Step.LorlenoAccountName = value;
                SetValidationError("LorlenoAccountName", null);
                RaisePropertyChanged("LorlenoAccountName");
            }
        }

        public override bool OnDeactivate()
        {
            // The account-name error is cleared before the check so that an earlier failure does
            // not linger after a successful retry.
            Run(() => SetValidationError("LorlenoAccountName", null));

            // Null means the credentials passed. Otherwise the error's Property names the field
            // that receives its Message.
            var error = Step.CheckUser();

            Run(() =>
            {
                if (error != null)
                {
                    SetValidationError(error.Property, error.Message);
                }

                // This runs whether or not the check failed, and resets the busy state and the
                // server name box.
                IsBusy = false;
                _serverNameBox.IsEnabled = true;
            });

            // base.OnDeactivate is consulted only when the check returned no error.
            return error == null && base.OnDeactivate();
        }
        void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            Step.LorlenoAccountPassword = _userPasswordBox.Password;
        }
    }
}
