using System;
using System.Linq;
using Lorleno.Common.Helpers;
using Lorleno.Installer.Backend.Models;
using Lorleno.Installer.Backend.Steps;

namespace Lorleno.Installer.Controls.StepControls
{
    /// <summary>
    /// Closes LorlenoControl over ActionStep. The XAML root derives from this class.
    /// </summary>
    public class ActionStepControlBase : LorlenoControl<ActionStep>
    {
        public ActionStepControlBase() { }

        public ActionStepControlBase(ActionStep step) : base(step) { }
    }

    /// <summary>
    /// Interaction logic for ActionStepControl.xaml: the view of InstallStep and UninstallStep, one
    /// row per action of the step's scheduler with its progress.
    /// </summary>
    public partial class ActionStepControl : ActionStepControlBase
    {
        private InstallShowModel[] _rows = new InstallShowModel[0];

        public ActionStepControl(ActionStep step)
            : base(step)
        {
            InitializeComponent();
        }

        public InstallShowModel[] Rows
        {
            get => _rows;
            private set
            {
                _rows = value;
                RaisePropertyChanged("Rows");
            }
        }

        /// <summary>
        /// Builds the scheduler, so the window finds it set when it starts the action.
        /// </summary>
        public override void OnActivate()
        {
            Step.InitScheduler();
            Rows = Step.Scheduler.Actions.SelectArray(a => new InstallShowModel(a.Name));
            // Progress comes from the scheduler's thread.
            Step.Scheduler.ActionProgress += (s, e) =>
                Dispatcher.BeginInvoke((Action)(() => Rows[e.ActionNumber].InstallStatus = e.Action.Status));
            base.OnActivate();
        }
    }
}
