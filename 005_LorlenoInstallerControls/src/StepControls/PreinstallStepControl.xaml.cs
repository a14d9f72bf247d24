/*
 * Shows the preinstall page for PreinstallStep: requirement results, required space and, only in
 * SaaS mode, account name and password fields. The name goes through a registered binding and the
 * password is copied on each PasswordBox change. Leaving the page runs the step's user check, and
 * any exception from it becomes a validation error on the name field.
 */
using Lorleno.Common.Helpers;
using Lorleno.Installer.Backend;
using Lorleno.Installer.Backend.Steps;
using Lorleno.Installer.Controls.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Lorleno.Installer.Controls.StepControls
{
    /// <summary>
    /// Closes LorlenoControl over PreinstallStep. The XAML root derives from this class.
    /// </summary>
    public class PreinstallStepControlBase : LorlenoControl<PreinstallStep>
    {
        public PreinstallStepControlBase(PreinstallStep step) : base(step) { }

        public PreinstallStepControlBase() { }
    }

    /// <summary>
    /// Interaction logic for PreinstallStepControl.xaml
    /// </summary>
    public partial class PreinstallStepControl : PreinstallStepControlBase
    {
        public PreinstallStepControl() : base() { }

        public PreinstallStepControl(PreinstallStep step)
            : base(step)
        {
            InitializeComponent();

            // The name box is bound only in SaaS mode, which matches OnDeactivate skipping the
            // user check otherwise.
            if (IsUserRequired)
            {
                RegisterBinding("LorlenoAccountName", _userNameBox, TextBox.TextProperty, false);
            }
        }

        public string LorlenoAccountName
        {
            get => Step.LorlenoAccountName;
            set
            {
                Step.LorlenoAccountName = value;
                // Any edit clears the message left by a failed check.
                SetValidationError("LorlenoAccountName", null);
                RaisePropertyChanged("LorlenoAccountName");
            }
        }

        public bool IsUserRequired => GlobalSettings.IsSaaS;

        public string RequiredSpace => Step.RequiredSpace;

        /// <summary>
        /// A fresh array is built from the step on each read.
        /// </summary>
        public IEnumerable<TextIconModel> Requirements =>
                Step.GetRequirements().SelectArray(r => new TextIconModel(r.Text, r.Status));

        public override bool OnDeactivate()
        {
            try
            {
                // When no account is needed, CheckUser is never called. A false result blocks
                // leaving the page but shows no message.
                return !IsUserRequired || Step.CheckUser();
            }
            catch (Exception ex)
            {
                SetValidationError("LorlenoAccountName", ex.Message);
                return false;
            }
        }

        void OnHyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                // Handled is set only after the process starts. If Process.Start throws, the
                // exception is dropped and the event stays unhandled.
                e.Handled = true;
            }
            catch
            {
            }
        }

        void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            Step.LorlenoAccountPassword = _userPasswordBox.Password;
        }
    }
}
