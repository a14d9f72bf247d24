/*
 * Renders SummaryStep.Data as a two-column grid of key and value cells. The grid is rebuilt each
 * time the page is activated, so it shows the step's current data.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lorleno.Installer.Controls.StepControls
{
    public class SummaryStepControlBase : LorlenoControl<Backend.Steps.SummaryStep>
    {
        public SummaryStepControlBase() { }

        public SummaryStepControlBase(Backend.Steps.SummaryStep step) : base(step) { }
    }

    /// <summary>
    /// Interaction logic for SummaryStepControl.xaml
    /// </summary>
    public partial class SummaryStepControl : SummaryStepControlBase
    {
        public SummaryStepControl() : base() { }

        public SummaryStepControl(Backend.Steps.SummaryStep step)
            : base(step)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Existing children and rows are cleared first, otherwise each activation would append a
        /// second copy of every row.
        /// </summary>
        void SetTable()
        {
            SummaryTable.Children.Clear();
            SummaryTable.RowDefinitions.Clear();

            // n is both the grid row index and the counter for the border and shading rules below.
            int n = 0;

            var rowBrush = new SolidColorBrush(Color.FromRgb(248, 248, 248));
            var borderBrush = new SolidColorBrush(Color.FromRgb(234, 234, 234));

            foreach (var item in Step.Data)
            {
                SummaryTable.RowDefinitions.Add(new RowDefinition()
                {
                    Height = GridLength.Auto
                });

                // Row 0 gets no top border and each later row gets a 1-pixel one, so lines appear
                // only between rows. The label's 2-pixel right border divides the two columns.
                var label = new Border()
                {
                    Child = new TextBlock() { Text = item.Key, Margin = new Thickness(5, 5, 7, 5) },
                    BorderThickness = new Thickness(0, (n == 0) ? 0 : 1, 2, 0),
                    BorderBrush = borderBrush
                };
                label.SetValue(Grid.ColumnProperty, 0);
                label.SetValue(Grid.RowProperty, n);

                var value = new Border()
                {
                    Child = new TextBlock() { Text = item.Value, Margin = new Thickness(7, 5, 0, 5) },
                    BorderThickness = new Thickness(0, (n == 0) ? 0 : 1, 0, 0),
                    BorderBrush = borderBrush
                };
                value.SetValue(Grid.ColumnProperty, 1);
                value.SetValue(Grid.RowProperty, n);

                // Even rows are shaded, so three items give shaded rows 0 and 2 with row 1 left
                // plain.
                if ((n % 2) == 0)
                {
                    label.Background = rowBrush;
                    value.Background = rowBrush;
                }

                SummaryTable.Children.Add(label);
                SummaryTable.Children.Add(value);

                ++n;
            }
        }

        public override void OnActivate()
        {
            // The table is built before base.OnActivate runs.
            SetTable();
            base.OnActivate();
        }
    }
}
