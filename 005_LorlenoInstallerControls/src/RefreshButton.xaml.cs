/*
 * Spins the template's "circle" ellipse one full turn each time the storyboard runs. While the
 * control is disabled, every completed turn starts another, so it keeps spinning. Once it is
 * enabled, the next completion stops the spin and clears _inAction, and a mouse-enter then plays a
 * single turn. _inAction marks a running turn so that further enters do not restart it. OnClick
 * re-raises clicks as the control's bubbling Click routed event.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Lorleno.Installer.Controls
{
    public partial class RefreshButton
    {
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(RefreshButton));
        private bool _inAction;
        private Storyboard _storyboard;

        public RefreshButton()
        {
            InitializeComponent();
        }

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var sb = new Storyboard();

            sb.Completed += OnCompleted;

            // No From is set, so each turn runs from the current angle to -360 over one second,
            // easing in for the first half and out for the second.
            var da = new DoubleAnimation
            {
                To = -360,
                AccelerationRatio = 0.5,
                DecelerationRatio = 0.5,
                Duration = new Duration(TimeSpan.FromSeconds(1)),
                RepeatBehavior = new RepeatBehavior(1)
            };

            sb.Children.Add(da);
            Storyboard.SetTargetName(da, "circle");
            Storyboard.SetTargetProperty(da, new PropertyPath("(Ellipse.RenderTransform).(RotateTransform.Angle)"));

            _storyboard = sb;

            // Running the completion logic once makes a control that is already disabled start
            // spinning as soon as its template exists.
            OnCompleted(this, EventArgs.Empty);
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(ClickEvent, this));
        }

        private void OnCompleted(object sender, EventArgs e)
        {
            if (IsEnabled)
            {
                _inAction = false;
                return;
            }

            var circle = (Ellipse)GetTemplateChild("circle");
            var angle = ((RotateTransform)circle.RenderTransform).Angle;

            // Only a circle within 2 degrees of 0 or -360 starts a new turn. For example, -359.5
            // passes, while -180 mid-turn does not, and that turn's own completion restarts it.
            if (Math.Abs(angle + 360) < 2 || Math.Abs(angle) < 2)
            {
                _inAction = true;
                circle.RenderTransform = new RotateTransform(0, 10, 10);
                _storyboard.Begin((FrameworkElement)Template.FindName("_button", this), true);
            }
        }

        private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            OnCompleted(this, EventArgs.Empty);
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            var button = (FrameworkElement)Template.FindName("_button", this);

            if (!IsEnabled)
                return;

            if (_inAction)
                return;

            ((Ellipse)GetTemplateChild("circle")).RenderTransform = new RotateTransform(0, 10, 10);

            _storyboard.Begin(button, true);

            _inAction = true;
        }
    }
}
