using System.Globalization;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lorleno.Installer.Controls
{
    /// <summary>
    /// TextBox that keeps a long Value and its Text in step. Only the digit keys and Backspace are
    /// accepted from the keyboard.
    /// </summary>
    public class NumericTextBox : TextBox
    {
        // A value set through a binding or SetValue bypasses the setter, so the change callback
        // passes it through the setter to update Text.
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(long),
                typeof(NumericTextBox), new PropertyMetadata(0L, (d, e) => ((NumericTextBox)d).Value = (long)e.NewValue));

        public long Value
        {
            get { return (long)GetValue(ValueProperty); }
            set
            {
                // Writing Text only when it differs from the formatted Value ends the Text ->
                // Value -> Text loop. For example, typing "007" parses to 7, and the setter then
                // rewrites Text as "7".
                if (Value != value)
                    SetValue(ValueProperty, value);

                if (Value.ToString(CultureInfo.InvariantCulture) != Text)
                    Text = Value.ToString(CultureInfo.InvariantCulture);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Every other key beeps and is swallowed, including Delete, the arrows, Tab and the
            // digit row with Shift, which types symbols.
            if (e.Key == Key.Back ||
                (e.Key >= Key.D0 && e.Key <= Key.D9 && (Keyboard.Modifiers & ModifierKeys.Shift) == 0) ||
                (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
                return;

            SystemSounds.Beep.Play();
            e.Handled = true;
        }

        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // An emptied box becomes 0 on losing focus, and the Value setter writes "0" back into
            // Text.
            if (string.IsNullOrEmpty(Text))
                Value = 0;

            base.OnPreviewLostKeyboardFocus(e);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            try
            {
                // Text that does not parse, such as empty text or a number beyond the long range,
                // leaves Value at the last good number.
                Value = long.Parse(Text);
            }
            catch
            {
                //used to ignore
            }
        }
    }
}
