/*
 * Reports a port as in use when its text parses as an int and NetworkHelper.CheckPortAvailability
 * returns false; text that is not a number passes, leaving format checks to other rules.
 */
using System.Globalization;
using System.Windows.Controls;
using Lorleno.Installer.Backend.Helpers;

namespace Lorleno.Installer.Controls.ValidationRules
{
    public class PortAvailableRule : LorlenoValidationRule
    {
        public override LorlenoValidationRule Clone()
        {
            return new PortAvailableRule();
        }

        protected override ValidationResult ValidateI(object value, CultureInfo cultureInfo)
        {
            int result;
            return !int.TryParse(value.ToString(), out result) || NetworkHelper.CheckPortAvailability(result)
                ? ValidationResult.ValidResult
                : new ValidationResult(false, string.Format("The port {0} is in use.", result));
        }
    }
}
