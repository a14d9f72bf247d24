/*
 * Hosts the installer wizard: it shows the current step's control, keeps the steps list and the
 * Back, Next, Install and Cancel buttons in line with that step, and moves between steps.
 * SetStepsProvider must run first; it either opens an update selector when an agent is already
 * installed or loads the installer steps. Next deactivates the current step on a thread-pool
 * thread and switches back on the UI thread. Finish starts the action step, whose scheduler later
 * reports completion or rollback. _closeSync guards _inAction and the close logic between the UI
 * thread and those scheduler callbacks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Lorleno.Common.Helpers;

namespace Lorleno.Installer.Controls.Windows
{
    public partial class MainWindow : INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to "LORLENO Agent"; SetStepsProvider replaces it.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(
                "Title",
                typeof(string),
                typeof(MainWindow),
                new PropertyMetadata("LORLENO Agent"));

        /// <summary>
        /// Holds the current step's control; UpdateProperties sets it on every refresh.
        /// </summary>
        public static readonly DependencyProperty ContentControlProperty =
            DependencyProperty.Register(
                "ContentControl",
                typeof(Control),
                typeof(MainWindow));

        private readonly object _closeSync = new object();

        private Backend.Steps.IStep _currentStep;

        /// <summary>
        /// Set from Finish until the scheduler reports completion or rollback; while it is set,
        /// closing is cancelled and Next and Install stay disabled.
        /// </summary>
        private bool _inAction;

        private bool _inRollback;

        /// <summary>
        /// Back, Next and Finish index this array with _stepsListView.SelectedIndex plus or minus
        /// one, so its order must match the list's, which StepNames builds from it.
        /// </summary>
        private Backend.IStepControl[] _steps;

        private IEnumerable<string> _stepNames = new string[0];

        public MainWindow()
        {
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Control ContentControl
        {
            get { return (Control)GetValue(ContentControlProperty); }
            set { SetValue(ContentControlProperty, value); }
        }

        public IEnumerable<string> StepNames
        {
            get { return _stepNames; }
            set
            {
                _stepNames = value;
                PropertyChanged.Raise(this, new PropertyChangedEventArgs("StepNames"));
            }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        private Backend.Steps.IStep CurrentStep
        {
            get { return _currentStep; }
            // value must not be null. The new step's OnActivate decides whether the switch
            // happens, and its parent control's OnActivate runs either way. On false, _currentStep
            // keeps its old value and its change handler.
            set
            {
                var onActivateSuccess = value.OnActivate();
                value.Parent.OnActivate();

                if (!onActivateSuccess) return;

                if (_currentStep != null)
                    ((INotifyPropertyChanged)_currentStep.Parent).PropertyChanged -= OnStepControlPropertyChanged;

                _currentStep = value;
                _stepsListView.SelectedItem = StepNames.FirstOrDefault(x => x == _currentStep.Name);
                ((INotifyPropertyChanged)_currentStep.Parent).PropertyChanged += OnStepControlPropertyChanged;
                UpdateProperties();
            }
        }

        private void OnStepControlPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateProperties();
        }

        /// <summary>
        /// The setter ignores its value and only raises a change, making bindings re-read the
        /// getter.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return CurrentStep != null && CurrentStep.IsBusy;
            }

            set
            {
                PropertyChanged.Raise(this, new PropertyChangedEventArgs("IsBusy"));
            }
        }

        public void SetStepsProvider(Backend.IStepProvider provider)
        {
            // The first agent found installed puts the window in update mode.
            var agentToUpdate =
                provider.Agents.FirstOrDefault(a => Backend.Helpers.CommonHelper.CheckIfInstalled(a.Settings));
            Title = "LORLENO " + provider.GetTitle() + " Installer";
            if (agentToUpdate != null)
            {
                //enter update mode
                _provider = provider;
                // The selector is shown alone; _steps stays unset until OnNextButtonClick loads
                // installer or uninstaller steps from the kept _provider.
                var selector = new Backend.Steps.SelectorStep(agentToUpdate.Settings, false);
                var selectorControl = new StepControls.Common.SelectorControl(selector, agentToUpdate.Settings);
                CurrentStep = selectorControl.Step;
                return;
            }

            SetSteps(provider.GetInstallerSteps());
        }

        private void SetSteps(IEnumerable<Backend.IStepControl> steps)
        {
            _steps = steps.ToArray();
            StepNames = _steps.SelectArray(s => s.Step.Name.ToUpperInvariant());

            _stepsListView.SelectedIndex = 0;

            // If the first step's OnActivate returns false, CurrentStep is left unchanged.
            CurrentStep = _steps[0].Step;
        }

        /// <summary>
        /// Closing is always cancelled while an action runs; answering Yes starts a rollback, and
        /// OnRollbackComplete closes the window later.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            lock (_closeSync)
            {
                if (_inAction)
                {
                    // While a rollback is running, a further close is cancelled without asking
                    // again.
                    if (!_inRollback && MessageBox.Show("Are you sure you want to close the application? The installation will be cancelled.", "LORLENO Agent installer", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                    {
                        _header.CanClose = false;
                        CancelButton.IsEnabled = false;
                        var actionStep = (Backend.Steps.IActionStep)CurrentStep;
                        _inRollback = true;
                        actionStep.Rollback();
                        _inRollback = false;
                    }
                    e.Cancel = true;
                }
            }

            base.OnClosing(e);
        }

        private void OnBackButtonClick(object sender, RoutedEventArgs e)
        {
            // UpdateProperties hides Back on the first step, where SelectedIndex - 1 would be -1.
            if (CurrentStep != null)
                CurrentStep = _steps[_stepsListView.SelectedIndex - 1].Step;
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnFinishButtonClick(object sender, RoutedEventArgs e)
        {
            // The step after the current one is taken as the action step to run.
            CurrentStep = _steps[_stepsListView.SelectedIndex + 1].Step;

            var step = (Backend.Steps.IActionStep)CurrentStep;

            // Taking the lock makes OnClosing see the flag before the action starts.
            lock (_closeSync)
                _inAction = true;

            // Handlers are attached before Action so that a completion raised during it is still
            // handled.
            step.Scheduler.ActionComplete += OnActionComplete;
            step.Scheduler.RollbackComplete += OnRollbackComplete;
            step.Action();
            // Refreshes the buttons now that _inAction disables Next and Install.
            Dispatcher.Invoke(new Action(UpdateProperties));
        }

        private void OnRollbackComplete(object sender, EventArgs e)
        {
            lock (_closeSync)
            {
                // Cleared first so that the queued Close passes through OnClosing.
                _inAction = false;
                // BeginInvoke, as Close runs OnClosing on the UI thread, which takes this lock.
                Dispatcher.BeginInvoke(new Action(Close));
            }
        }

        private void OnActionComplete(object sender, EventArgs e)
        {
            lock (_closeSync)
            {
                _inAction = false;

                var actionStep = (Backend.Steps.IActionStep)CurrentStep;
                var completeStep = (Backend.Steps.CompleteStep)actionStep.GetCompleteStep();

                // BeginInvoke, as the UI thread may be waiting for this lock in OnClosing.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The control is not stored; the setter and UpdateProperties reach a step's
                    // control only through its Parent.
                    new StepControls.Common.CompleteStepControl(completeStep);
                    CurrentStep = completeStep;
                    // With _inAction cleared, Cancel now closes the window without a prompt.
                    CancelButton.Content = "Close";
                }));
            }
        }

        private void OnNextButtonClick(object sender, RoutedEventArgs e)
        {
            // Marks the current control busy until the worker posts back.
            CurrentStep.Parent.IsBusy = true;

            ThreadPool.QueueUserWorkItem(s =>
            {
                var curStep = (Backend.Steps.IStep)s;
                // && stops at the first false, so the control's OnDeactivate runs only after the
                // step's succeeds.
                var canNext = curStep.OnDeactivate() && curStep.Parent.OnDeactivate();
                // A selector whose deactivation fails stays, as any other step does.
                if (canNext && curStep is Backend.Steps.SelectorStep)
                {
                    var selectorControl = (StepControls.Common.SelectorControl)curStep.Parent;
                    Dispatcher.Invoke(new Action(() =>
                    {
                        // Option 0 loads installer steps; any other option loads uninstaller
                        // steps.
                        SetSteps(selectorControl.GetSelectedOption() == 0
                            ? _provider.GetInstallerSteps()
                            : _provider.GetUninstallerSteps());
                    }));
                }
                else
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        if (canNext)
                            CurrentStep = _steps[_stepsListView.SelectedIndex + 1].Step;

                        // Cleared on the step that was left, whether or not the move happened.
                        curStep.Parent.IsBusy = false;
                    }));
                }
            }, CurrentStep);
        }
        private Backend.IStepProvider _provider;

        /// <summary>
        /// Recomputes the hosted control and all button states from CurrentStep. It is called on
        /// each switch, on every PropertyChanged from the step's control, and after Finish, so
        /// CurrentStep must be set.
        /// </summary>
        private void UpdateProperties()
        {
            ContentControl = (Control)CurrentStep.Parent;
            IsBusy = CurrentStep.IsBusy;
            InstallButton.Content = CurrentStep.InstallText;
            if (CurrentStep.IsActionStep)
            {
                // Action steps show their ActionName instead of InstallText.
                InstallButton.Content = ((Backend.Steps.IActionStep)CurrentStep).ActionName;
            }

            BackButton.Visibility = CurrentStep.IsFirstStep ? Visibility.Collapsed : Visibility.Visible;
            // Next is hidden on the install and final steps, where Install or nothing continues.
            NextButton.Visibility =
                CurrentStep.IsInstallStep || CurrentStep.IsFinalStep ? Visibility.Collapsed : Visibility.Visible;
            InstallButton.Visibility = CurrentStep.IsInstallStep ? Visibility.Visible : Visibility.Collapsed;

            // Both stay disabled while an action or rollback runs; Next also needs the control's
            // IsValid.
            InstallButton.IsEnabled = NextButton.IsEnabled = CurrentStep.CanNext && !_inAction && !_inRollback;
            BackButton.IsEnabled = CurrentStep.CanBack;

            NextButton.IsEnabled &= CurrentStep.Parent.IsValid;

            _stepsListView.Visibility = CurrentStep.Parent.ShowStepsList ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
