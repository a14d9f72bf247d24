/*
 * Lets the user either pick an existing environment from a list or describe a new one by name,
 * domain and time zone, and hands the result to the EnvironmentStep. OnActivate loads the list
 * from the step and preselects its first entry. OnDeactivate builds or reads the Environment,
 * stores it on the step and calls CreateEnvironment, refusing to move on if that throws. Each
 * property raises a change notification so that the registered bindings and the base class's
 * listeners follow it.
 */
using System;
using System.Collections.Generic;
using Environment = Lorleno.Installer.Backend.Models.Environment;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lorleno.Installer.Backend;
using Lorleno.Installer.Backend.Steps;

namespace Lorleno.Installer.Controls.StepControls
{
    /// <summary>
    /// Interaction logic for EnvironmentsStepControl.xaml
    /// </summary>
    public partial class EnvironmentsStepControl : EnvironmentsStepControlBase
    {
        /// <summary>
        /// Builds nothing: InitializeComponent and the bindings run only in the step constructor.
        /// </summary>
        public EnvironmentsStepControl()
        {
        }

        /// <summary>
        /// Starts true, so the existing-environment path is taken unless the user switches.
        /// </summary>
        bool _isExistingSelected = true;

        public bool IsExistingSelected
        {
            get => _isExistingSelected;
            set
            {
                _isExistingSelected = value;
                RaisePropertyChanged("IsExistingSelected");
            }
        }

        string _domainName;

        public string DomainName
        {
            get => _domainName;
            set
            {
                _domainName = value;
                RaisePropertyChanged("DomainName");
            }
        }

        string _environmentName;

        public string EnvironmentName
        {
            get => _environmentName;
            set
            {
                _environmentName = value;
                RaisePropertyChanged("EnvironmentName");
            }
        }

        IEnumerable<Environment> _environments;

        public IEnumerable<Environment> Environments
        {
            get => _environments;
            set
            {
                _environments = value;
                RaisePropertyChanged("Environments");
            }
        }

        IEnumerable<TimeZoneInfo> _timeZones;

        public IEnumerable<TimeZoneInfo> TimeZones
        {
            get => _timeZones;
            set
            {
                _timeZones = value;
                RaisePropertyChanged("TimeZones");
            }
        }

        public EnvironmentsStepControl(EnvironmentStep step)
            : base(step)
        {
            InitializeComponent();

            RegisterBinding("Environments", _environmentsListBox, ItemsControl.ItemsSourceProperty, true);
            // Re-raising Environments when only the selection moves lets listeners of that
            // property re-check it.
            _environmentsListBox.SelectionChanged += (s, e) => RaisePropertyChanged("Environments");

            RegisterBinding("DomainName", _domainNameBox, TextBox.TextProperty, true);
            RegisterBinding("EnvironmentName", _environmentNameBox, TextBox.TextProperty, true);

            TimeZones = TimeZoneInfo.GetSystemTimeZones();
            _timeZonesComboBox.SelectedItem = TimeZoneInfo.Local;
        }

        public override bool OnDeactivate()
        {
            var step = this.Step;

            Environment environment;
            if (!IsExistingSelected)
            {
                environment = new Environment()
                {
                    Name = EnvironmentName,
                    DomainName = DomainName,
                    TimeZoneId = ((TimeZoneInfo)Dispatcher.Invoke(() => _timeZonesComboBox.SelectedItem)).Id
                };
            }
            else
            {
                // With nothing selected, null is stored on the step.
                environment = (Environment)Dispatcher.Invoke(() => _environmentsListBox.SelectedItem);
            }

            step.Environment = environment;

            try
            {
                // A new environment gets its id from the service before the systems step reads it.
                step.CreateEnvironment();
            }
            catch (System.Exception ex)
            {
                // Errors from either path are shown on EnvironmentName.
                SetValidationError("EnvironmentName", ex.Message);
                return false;
            }

            return base.OnDeactivate();
        }

        public override void OnActivate()
        {
            try
            {
                // On failure, Environments keeps its previous value and the error is attached to
                // the list.
                Environments = Step.GetEnvironments();
            }
            catch (System.Exception ex)
            {
                SetValidationError("Environments", ex.Message);
            }

            // Select first environment in the list
            if (_environmentsListBox.SelectedIndex == -1 && Environments != null && Environments.Any())
            {
                _environmentsListBox.SelectedIndex = 0;
            }
        }

        void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Listeners re-read IsValid whenever the control is enabled or disabled.
            RaisePropertyChanged("IsValid");
        }
    }
}
