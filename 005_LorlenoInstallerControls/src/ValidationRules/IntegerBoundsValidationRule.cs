/*
 * Accepts text that parses as an int within the inclusive Min to Max range.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Lorleno.Installer.Controls.ValidationRules
{
    public class IntegerBoundsValidationRule : LorlenoValidationRule
    {
        public int Max { get; set; }
        public int Min { get; set; }

        public override LorlenoValidationRule Clone()
        {
            return new IntegerBoundsValidationRule { Max = Max, Min = Min };
        }

        protected override ValidationResult ValidateI(object value, CultureInfo cultureInfo)
        {
            var stringValue = (string)value;
            // Null, empty or whitespace text passes; requiring a value is left to another rule.
            if (string.IsNullOrWhiteSpace(stringValue))
                return ValidationResult.ValidResult;

            var val = 0;
            if (!int.TryParse(stringValue, out val))
                return new ValidationResult(false, "The field must be a number.");

            // Both ends are inclusive: with Min 1 and Max 10, "10" passes and "11" fails with
            // "[1..10]". Left unset, both are 0 and only "0" passes.
            return val >= Min && val <= Max
                ? ValidationResult.ValidResult
                : new ValidationResult(false, string.Format("The field must be in [{0}..{1}] interval.", Min, Max));
        }
    }
}
