/*
 * Fails any value that EmailHelper.IsValidEmail rejects, with "The e-mail is not valid."; the
 * value is cast to string, so the bound value is expected to be text.
 */
using System.Globalization;
using System.Windows.Controls;
using Lorleno.Common.Helpers;

namespace Lorleno.Installer.Controls.ValidationRules
{
    public class EmailValidationRule : LorlenoValidationRule
    {
        public override LorlenoValidationRule Clone()
        {
            return new EmailValidationRule();
        }

        protected override ValidationResult ValidateI(object value, CultureInfo cultureInfo)
        {
            return !EmailHelper.IsValidEmail((string)value)
                ? new ValidationResult(false, "The e-mail is not valid.")
                : ValidationResult.ValidResult;
        }
    }
}
