/*
 * Base for the installer's rules: Validate runs the subclass's ValidateI only while IsEnabled is
 * true and passes every value otherwise. Setting IsEnabled raises ValidStateChanged so listeners
 * can re-check, and each subclass implements Clone to copy itself with its settings.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using Lorleno.Common.Helpers;

namespace Lorleno.Installer.Controls.ValidationRules
{
    public abstract class LorlenoValidationRule : ValidationRule
    {
        private bool _isEnabled = true;

        protected LorlenoValidationRule()
        {
            // Also validates values pushed from the source into the target, not only user edits.
            ValidatesOnTargetUpdated = true;
        }

        public event EventHandler ValidStateChanged;

        public bool IsCritical { get; set; }

        public bool IsEnabled
        {
            get { return _isEnabled; }

            set
            {
                _isEnabled = value;

                RaiseValidStateChanged();
            }
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            return IsEnabled ? ValidateI(value, cultureInfo) : ValidationResult.ValidResult;
        }

        public abstract LorlenoValidationRule Clone();

        protected abstract ValidationResult ValidateI(object value, CultureInfo cultureInfo);

        protected void RaiseValidStateChanged()
        {
            ValidStateChanged.Raise(this, EventArgs.Empty);
        }
    }
}
