/*
 * Fails null and the empty string with "The field is mandatory."; any other value passes,
 * including whitespace-only strings and non-string objects.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Lorleno.Installer.Controls.ValidationRules
{
    public class MandatoryRule : LorlenoValidationRule
    {
        public override LorlenoValidationRule Clone()
        {
            return new MandatoryRule();
        }

        protected override ValidationResult ValidateI(object value, CultureInfo cultureInfo)
        {
            return value != null && (!(value is string) || !string.IsNullOrEmpty((string)value))
                ? ValidationResult.ValidResult
                : new ValidationResult(false, "The field is mandatory.");
        }
    }
}
