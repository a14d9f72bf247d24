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

namespace Lorleno.Installer.Controls.StepControls
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Lorleno.Common.Helpers;
    using Lorleno.Installer.Controls.Models;

    /// <summary>
    /// Interaction logic for UserStepControl.xaml: the Windows account the agent runs as, and the
    /// permissions it needs.
    /// </summary>
    public partial class UserStepControl : UserStepControlBase
    {
        private IEnumerable<TextIconModel> _permissions;

        public UserStepControl() : base() { }

        public UserStepControl(UserStep step)
            : base(step)
        {
            InitializeComponent();

            RegisterBinding("UserName", _userNameBox, TextBox.TextProperty, true);
        }

        public string UserName
        {
            get => Step.User.UserName;
            set
            {
                Step.User.UserName = value;
                RaisePropertyChanged("UserName");
            }
        }

        public IEnumerable<TextIconModel> Permissions
        {
            get => _permissions;
            private set
            {
                _permissions = value;
                RaisePropertyChanged("Permissions");
            }
        }

        /// <summary>
        /// Checks every permission, shows the result, and moves on only when all of them pass.
        /// </summary>
        public override bool OnDeactivate()
        {
            var permissions = Step.GetPermissions().SelectArray(p => new TextIconModel(p.Text, p.Status));
            Run(() => Permissions = permissions);

            return permissions.All(p => p.Status == true) && base.OnDeactivate();
        }

        void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            // PasswordBox.Password cannot be bound, so it is pushed to the step on every change.
            Step.User.Password.SetValue(_userPasswordBox.Password);
        }
    }
}
