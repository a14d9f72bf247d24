/*
 * Requires a non-empty string only when SQL authentication is checked. Each check searches the
 * main window's visual tree for the radio buttons named winAuthSelected and sqlAuthSelected; if
 * either is missing, the value passes. Every check that finds both raises ValidStateChanged, so
 * listeners re-read validity whenever the field is validated.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lorleno.Installer.Controls.ValidationRules
{
    public class AuthorizationValidationRule : LorlenoValidationRule
    {
        private readonly object _sync = new object();

        public override LorlenoValidationRule Clone()
        {
            return new AuthorizationValidationRule();
        }


        protected override ValidationResult ValidateI(object value, CultureInfo cultureInfo)
        {
            // The lock serializes checks on this rule instance.
            lock (_sync)
            {
                var parent = Application.Current.MainWindow;
                var winAuth = FindChild<RadioButton>(parent, "winAuthSelected");
                var sqlAuth = FindChild<RadioButton>(parent, "sqlAuthSelected");

                if (winAuth == null || sqlAuth == null)
                    return ValidationResult.ValidResult;

                // True exactly when SQL is unchecked: Windows on with SQL off, or both off, pass.
                // SQL on, alone or together with Windows, falls through to the empty check.
                var exclusiveOr = (winAuth.IsChecked.Value || !sqlAuth.IsChecked.Value) &&
                                  !(winAuth.IsChecked.Value && sqlAuth.IsChecked.Value);
                RaiseValidStateChanged();
                if (exclusiveOr)
                    return ValidationResult.ValidResult;

                return string.IsNullOrEmpty((string)value) ? new ValidationResult(false, "The field is mandatory.") : ValidationResult.ValidResult;
            }
        }

        public T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            // Depth-first search. A child of type T with another name is neither returned nor
            // searched inside, and an empty name returns the first T found.
            if (parent == null) return null;

            T foundChild = null;

            var childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                var typedChild = child as T;
                if (typedChild == null)
                {
                    foundChild = FindChild<T>(child, childName);
                    if (foundChild != null) break;
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    var frameworkElement = child as FrameworkElement;
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        foundChild = (T)child;
                        break;
                    }
                }
                else
                {
                    foundChild = (T)child;
                    break;
                }
            }

            return foundChild;
        }
    }
}
