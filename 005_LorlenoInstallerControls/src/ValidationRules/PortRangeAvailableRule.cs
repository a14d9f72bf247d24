/*
 * Fails text that is not an int, and fails unless a block of ports starting at the parsed value is
 * free. For 8000 with RangeSize 10, NetworkHelper.CheckPortAvailability gets 8000 and 8010; a
 * non-null result is the busy port it reports.
 */
using System.Globalization;
using System.Windows.Controls;
using Lorleno.Installer.Backend.Helpers;

namespace Lorleno.Installer.Controls.ValidationRules
{
    public class PortRangeAvailableRule : LorlenoValidationRule
    {
        public int RangeSize { get; set; }

        public override LorlenoValidationRule Clone()
        {
            return new PortRangeAvailableRule { RangeSize = RangeSize };
        }

        protected override ValidationResult ValidateI(object value, CultureInfo cultureInfo)
        {
            int result;
            if (!int.TryParse(value.ToString(), out result))
                return new ValidationResult(false, "Invalid port number.");

            var port = NetworkHelper.CheckPortAvailability(result, result + RangeSize);

            return port == null
                ? ValidationResult.ValidResult
                : new ValidationResult(false, string.Format("The port {0} is in use.", port.Value));
        }
    }
}
