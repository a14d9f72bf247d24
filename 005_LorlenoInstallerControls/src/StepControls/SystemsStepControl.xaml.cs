/*
 * Lets the user pick, on one tab per agent in SystemStep, which system that agent's installation
 * data targets. Activation disables the tabs and loads the system list on a thread pool thread.
 * Each AgentItem then refills its choices from that shared array and the tabs are enabled again.
 * Leaving the page is refused while any agent has no system selected.
 */
using Lorleno.Common.Helpers;
using Lorleno.Installer.Backend;
using Lorleno.Installer.Backend.Models;
using Lorleno.Installer.Backend.Steps;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Windows.Controls;

namespace Lorleno.Installer.Controls.StepControls
{
    /// <summary>
    /// Interaction logic for SystemsStepControl.xaml
    /// </summary>
    public partial class SystemsStepControl : SystemsStepControlBase
    {
        /// <summary>
        /// Wraps one agent for binding: its choices, the chosen system, and the installation data
        /// whose SystemId mirrors that choice.
        /// </summary>
        public class AgentItem
        {
            private readonly SystemsStepControl _parent;
            private SystemModel _system;

            public AgentItem(SystemsStepControl parent)
            {
                _parent = parent;
                this.Systems = new ObservableCollection<SystemModel>();
                this.Systems.CollectionChanged += SystemsChanged;
            }

            private void SystemsChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // After every change to Systems, the choice is reselected by matching
                // Data.SystemId. With no Data or no match, System becomes null and Data.SystemId
                // is left untouched.
                System = Systems.FirstOrDefault(s => Data != null && s.Id == Data.SystemId);
            }

            public void Refresh()
            {
                // Clear sets System to null through SystemsChanged. Each Add then reselects, so
                // the stored SystemId is picked up again once its system reappears.
                Systems.Clear();

                // This reads the parent's _systems, which OnActivate assigns before it calls
                // Refresh.
                foreach (var system in _parent._systems.Where(s => s.AgentId == AgentInfo.Id))
                {
                    Systems.Add(system);
                }

                // NewSystem is appended last, so every agent offers it even when the system list
                // is empty.
                Systems.Add(SystemModel.NewSystem);
            }

            public AgentInfo AgentInfo { get; set; }

            public SystemModel System
            {
                get => _system;
                set
                {
                    _system = value;

                    if (Data != null && value != null)
                    {
                        Data.SystemId = value.Id;
                    }
                }
            }

            public ObservableCollection<SystemModel> Systems { get; private set; }

            public CustomInstallationData Data { get; set; }
        }

        AgentItem[] _agents;
        SystemModel[] _systems;

        public AgentItem[] Agents
        {
            get => _agents;
            set
            {
                _agents = value;
                RaisePropertyChanged("Agents");
            }
        }

        public SystemsStepControl(SystemStep step)
            : base(step)
        {
            this.Agents = Step.Agents.SelectArray((a) => new AgentItem(this)
            {
                AgentInfo = a.AgentInfo,
                Data = a.InstallationData
            });

            InitializeComponent();
        }

        public override void OnActivate()
        {
            base.OnActivate();

            TabControl.IsEnabled = false;

            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    _systems = Step.GetSystems();
                }
                catch (Exception)
                {
                    // A failed fetch yields an empty list, so each agent then offers only
                    // NewSystem.
                    _systems = new SystemModel[0];
                }

                Run(() =>
                {
                    foreach (var item in _agents)
                    {
                        item.Refresh();
                    }

                    TabControl.IsEnabled = true;
                });
            });
        }

        public override bool OnDeactivate()
        {
            for (int n = 0; n < Agents.Length; ++n)
            {
                // The loop stops at the first agent without a system and switches to that agent's
                // tab.
                if (Agents[n].System == null)
                {
                    Run(() => TabControl.SelectedIndex = n);
                    return false;
                }
            }

            return base.OnDeactivate();
        }
    }

    public class SystemsStepControlBase : LorlenoControl<SystemStep>
    {
        public SystemsStepControlBase() { }

        public SystemsStepControlBase(SystemStep step) : base(step) { }
    }
}
