/*
 * Serves as a content control base that wraps a step of type TStep and reports busy and validity
 * state through property change notifications. Derived controls call RegisterBinding for each
 * bound input, which stores a BindingInfo under a name. IsValid, the string indexer and
 * SetValidationError all read that dictionary. Each BindingInfo switches its rules off while its
 * control has keyboard focus and back on afterwards, then asks the owner to raise IsValid. Raising
 * any other property also raises IsValid, so views re-read validity after every change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Lorleno.Common.Helpers;
using Lorleno.Installer.Backend;
using Lorleno.Installer.Backend.Steps;
using Lorleno.Installer.Controls.ValidationRules;

using Point = System.Windows.Point;

namespace Lorleno.Installer.Controls
{
    public class LorlenoControl<TStep> : ContentControl, IStepControl, INotifyPropertyChanged, IMessageHost where TStep: IStep
    {
        public LorlenoControl()
        {
        }

        public LorlenoControl(TStep step)
        {
            // The step's Parent is set before the Step setter runs, and that setter raises Step
            // and then IsValid.
            step.Parent = this;
            this.Step = step;
        }

        #region IStepControl Members

        /// <inheritdoc />
        public virtual Boolean IsBusy
        {
            get { return this.Step.IsBusy; }

            set
            {
                // The flag lives on the step itself, so this property holds no state of its own.
                // Raising IsBusy also triggers an IsValid notification.
                this.Step.IsBusy = value;

                this.RaisePropertyChanged("IsBusy");
            }
        }

        /// <inheritdoc />
        IStep IStepControl.Step
        {
            get { return this.Step; }

            // The value is cast to TStep, so assigning an IStep of another type throws
            // InvalidCastException.
            set { this.Step = (TStep)value; }
        }

        /// <inheritdoc />
        public virtual Boolean IsValid
        {
            get
            {
                // A binding is checked only if its control is enabled and the binding is critical
                // or one of its critical rules currently fails. For example, a non-critical
                // binding with a failing critical rule is checked, and one whose critical rules
                // all pass is skipped. No registered bindings means valid.
                return _bindings.All(
                    x =>
                    {
                        if (x.Value.Control.IsEnabled
                            && (x.Value.IsCritical || x.Value.InvalidRules.Any(r => r.IsCritical)))
                        {
                            return x.Value.BindingExpression.HasError == false;
                        }

                        return true;
                    });
            }
        }

        /// <inheritdoc />
        public virtual Boolean ShowStepsList
        {
            get { return true; }
        }

        #endregion

        #region Public Properties

        public TStep Step
        {
            get { return _step; }

            set
            {
                this._step = value;

                this.RaisePropertyChanged("Step");
            }
        }

        public virtual Object this[String name]
        {
            get
            {
                // IsBusy and IsValid are answered by this control. Any other name reads the source
                // property of the registered binding, and an unregistered name throws
                // KeyNotFoundException.
                switch (name)
                {
                    case "IsBusy":
                        {
                            return this.IsBusy;
                        }

                    case "IsValid":
                        {
                            return this.IsValid;
                        }
                }

                var info = _bindings[name];

                return info.Value;
            }

            set
            {
                // Only IsBusy is written directly. Every other name, IsValid included, is looked
                // up in the bindings and written to the bound source object through reflection.
                if (name == "IsBusy")
                {
                    this.IsBusy = (Boolean)value;

                    return;
                }

                var info = _bindings[name];

                info.Value = value;
            }
        }

        #endregion

        #region Public Functions

        /// <inheritdoc />
        public void Run(Action action)
        {
            // Runs the action synchronously on the control's dispatcher thread, so a caller on a
            // worker thread blocks until it finishes.
            this.Dispatcher.Invoke(action);
        }

        /// <inheritdoc />
        public virtual void OnActivate()
        {
            this.RaisePropertyChanged("IsValid");
        }

        /// <inheritdoc />
        public virtual Boolean OnDeactivate()
        {
            return true;
        }

        /// <summary>
        /// Show the specified message to the user.
        /// </summary>
        public Boolean ShowMessage(String text, String caption)
        {
            // The box is created on the UI thread with the parent window as its owner. The result
            // is true only when the user picks OK; Cancel or closing the box gives false.
            Func<MessageBoxResult> func = () => MessageBox.Show(
                GetParentWindow(), text, caption, MessageBoxButton.OKCancel);

            return this.Dispatcher.Invoke(func) == MessageBoxResult.OK;
        }

        #endregion

        protected Window GetParentWindow()
        {
            DependencyObject element = this.Parent;

            do
            {
                // The walk starts one level above this.Parent, so Parent itself is never tested.
                // It stops at the first element whose direct base type is Window, so a class
                // deriving straight from Window matches, while a plain Window instance, whose base
                // type is ContentControl, does not.
                element = LogicalTreeHelper.GetParent(element);
            }
            while (element.GetType().BaseType != typeof(Window));

            return (Window)element;
        }

        /// <summary>
        /// Returns the HasError flag of the named binding's expression, which is true while that
        /// binding has an error. An unregistered name throws KeyNotFoundException.
        /// </summary>
        protected Boolean IsValidProperty(String name) => _bindings[name].BindingExpression.HasError;
        
        protected void OnValidationError(Object sender, ValidationErrorEventArgs e)
        {
            // Handles any validation error event it is attached to by raising IsValid again.
            this.RaisePropertyChanged("IsValid");
        }

        protected virtual void RaisePropertyChanged(String name)
        {
            this.PropertyChanged.Raise(this, new PropertyChangedEventArgs(name));

            // IsValid itself ends the recursion. For example, setting Step raises Step and then
            // IsValid, and nothing more.
            if (name != "IsValid")
            {
                this.RaisePropertyChanged("IsValid");
            }
        }

        protected void RegisterBinding(String propertyName, Control control, DependencyProperty property, Boolean isCritical = false)
        {
            // The control must already have a binding on the property, because BindingInfo reads
            // it at once. Registering the same name again replaces the stored info, but the focus
            // handlers of the earlier info stay attached to its control.
            var newInfo = new BindingInfo(control, property, isCritical);
            _bindings[propertyName] = newInfo;

            newInfo.ValidationRuleChanged += (s, e) => this.RaisePropertyChanged("IsValid");

            this.RaisePropertyChanged("IsValid");
        }

        /// <summary>
        /// The work is queued with BeginInvoke, so the method returns before the error is applied
        /// and can be called from any thread. An unknown name is ignored, a null or empty message
        /// clears the error, and any other text marks the binding invalid.
        /// </summary>
        protected void SetValidationError(String propertyName, String errorMessage) => this.Dispatcher.BeginInvoke((Action)(() =>
        {
            if (_bindings.ContainsKey(propertyName) == false)
            {
                return;
            }

            var expression = _bindings[propertyName].BindingExpression;

            if (String.IsNullOrEmpty(errorMessage))
            {
                Validation.ClearInvalid(expression);
            }
            else
            {
                // The MandatoryRule instance only fills the rule slot that ValidationError
                // requires; its Validate is not called here.
                var rule = new ValidationRules.MandatoryRule();

                var error = new ValidationError(rule, expression) { ErrorContent = errorMessage };

                Validation.MarkInvalid(expression, error);
            }

            this.RaisePropertyChanged("IsValid");
        }));

        public event PropertyChangedEventHandler PropertyChanged;

        private bool _isBusy;

        private TStep _step;

        /// <summary>
        /// Keyed by the name passed to RegisterBinding, and read by IsValid, the indexer,
        /// IsValidProperty and SetValidationError.
        /// </summary>
        private readonly Dictionary<String, IBindingInfo> _bindings = new Dictionary<String, IBindingInfo>();

        private bool _isValid = true;

        private class BindingInfo : IBindingInfo
        {
            #region Event Handlers

            /// <summary>
            /// Rules are turned off while the control has keyboard focus, so typing raises no
            /// errors. When focus leaves, UpdateSource runs validation again and the owner is told
            /// to raise IsValid. Only LorlenoValidationRule rules are switched.
            /// </summary>
            private void SetRulesEnable(Boolean isEnabled)
            {
                foreach (var rule in Binding.ValidationRules.OfType<LorlenoValidationRule>())
                {
                    rule.IsEnabled = isEnabled;
                }

                BindingExpression.UpdateSource();

                ValidationRuleChanged.Raise(this);
            }

            #endregion

            public BindingInfo(Control control, DependencyProperty property, Boolean isCritical)
            {
                BindingExpression = control.GetBindingExpression(property);
                Binding = BindingOperations.GetBinding(control, property);

                // The binding path is looked up by name as a public instance property of the data
                // item's type. Value reads and writes through the property found here.
                Property = BindingExpression.DataItem.GetType().GetProperty(Binding.Path.Path, BindingFlags.Public | BindingFlags.Instance);

                DependencyProperty = property;
                Control = control;
                IsCritical = isCritical;

                // These focus handlers are attached once for each BindingInfo and are not removed
                // when a name is registered again.
                control.GotKeyboardFocus += (s, e) => SetRulesEnable(false);
                control.LostKeyboardFocus += (s, e) => SetRulesEnable(true);
            }

            #region IBindingInfo Members

            public event EventHandler ValidationRuleChanged;

            public BindingExpression BindingExpression { get; private set; }

            public Control Control { get; private set; }

            public IEnumerable<LorlenoValidationRule> InvalidRules
            {
                get
                {
                    // Evaluated lazily, so each enumeration re-runs every LorlenoValidationRule
                    // against the control's current value rather than the source value. It yields
                    // the rules whose result differs from ValidResult.
                    return
                        Binding.ValidationRules.OfType<LorlenoValidationRule>()
                            .Where(
                                r => r.Validate(Control.GetValue(DependencyProperty), CultureInfo.CurrentCulture)
                                     != ValidationResult.ValidResult);
                }
            }

            public Boolean IsCritical { get; private set; }

            public Object Value
            {
                // Reads and writes the data item's property directly, so a write here does not
                // pass through the binding's validation rules.
                get { return Property.GetValue(BindingExpression.DataItem, null); }

                set { Property.SetValue(BindingExpression.DataItem, value, null); }
            }

            #endregion

            private Binding Binding { get; set; }

            private DependencyProperty DependencyProperty { get; set; }

            private PropertyInfo Property { get; set; }
        }

        #region Helper Types

        /// <summary>
        /// Exposes to the owner only what IsValid, the indexer and SetValidationError use. Binding,
        /// DependencyProperty and Property stay private to BindingInfo.
        /// </summary>
        private interface IBindingInfo
        {
            #region Public Properties

            BindingExpression BindingExpression { get; }

            Control Control { get; }

            IEnumerable<LorlenoValidationRule> InvalidRules { get; }

            Boolean IsCritical { get; }

            object Value { get; set; }

            #endregion
        }

        #endregion
    }
}
