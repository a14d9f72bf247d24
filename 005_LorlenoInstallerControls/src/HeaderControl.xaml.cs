/*
 * Provides a window header that can close, minimize or drag whichever window hosts it at the
 * moment. Each handler looks the window up again through Window.GetWindow, so the control keeps no
 * reference to a window.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Lorleno.Installer.Controls
{
    /// <summary>
    /// Interaction logic for HeaderControl.xaml
    /// </summary>
    public partial class HeaderControl
    {
        public static readonly DependencyProperty CanCloseProperty =
            DependencyProperty.Register("CanClose", typeof(Boolean), typeof(HeaderControl), new PropertyMetadata(true));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                "Text",
                typeof(String),
                typeof(HeaderControl),
                new PropertyMetadata("LORLENO Agent"));

        public HeaderControl()
        {
            this.InitializeComponent();
        }

        public Boolean CanClose
        {
            get { return (Boolean)this.GetValue(CanCloseProperty); }

            set { this.SetValue(CanCloseProperty, value); }
        }

        public String Text
        {
            get { return (String)GetValue(TextProperty); }

            set { SetValue(TextProperty, value); }
        }

        #region Event Handlers

        private void CloseButtonClick(Object sender, RoutedEventArgs e)
        {
            // GetWindow gives null while the header is not inside a window, and then the click
            // does nothing.
            var parentWindow = Window.GetWindow(this);

            parentWindow?.Close();
        }

        #endregion

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // The base handler runs first. DragMove is called only while the left button is down,
            // because it throws InvalidOperationException otherwise.
            base.OnMouseDown(e);

            var parentWindow = Window.GetWindow(this);

            if (parentWindow != null && e.LeftButton == MouseButtonState.Pressed)
            {
                parentWindow.DragMove();
            }
        }

        private void MinimizeButtonClick(Object sender, RoutedEventArgs e)
        {
            // As with closing, a header that is not in a window ignores the click instead of
            // minimizing anything.
            var mainWindow = Window.GetWindow(this);

            if (mainWindow == null)
            {
                return;
            }

            mainWindow.WindowState = WindowState.Minimized;
        }
    }
}
