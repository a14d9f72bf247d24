/*
 * Renders Text as a series of runs in the inner TextBlock, painting each case-insensitive
 * occurrence of Pattern black and everything else dark gray. A change to either property rebuilds
 * all of the runs, so the two can be set in either order.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Lorleno.Installer.Controls
{
    /// <summary>
    /// Interaction logic for HighlightedTextBlock.xaml
    /// </summary>
    public partial class HighlightedTextBlock
    {
        public static readonly DependencyProperty PatternProperty =
            DependencyProperty.Register("Pattern", typeof(String), typeof(HighlightedTextBlock), new PropertyMetadata(""));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(String), typeof(HighlightedTextBlock), new PropertyMetadata(""));

        public HighlightedTextBlock()
        {
            this.InitializeComponent();
        }

        public String Pattern
        {
            get { return (String)this.GetValue(PatternProperty); }

            set { this.SetValue(PatternProperty, value); }
        }

        public String Text
        {
            get { return (String)GetValue(TextProperty); }

            set { SetValue(TextProperty, value); }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Only these two properties affect the runs, so other property changes skip the
            // rebuild.
            if (e.Property == TextProperty || e.Property == PatternProperty) 
            {
                UpdateTextBoxInlines();
            }
        }

        private void UpdateTextBoxInlines()
        {
            this.textBlock.Inlines.Clear();

            var workText = this.Text;
            var workPattern = this.Pattern.ToLower();

            // Each pass emits the text before the first match, then the match in its original
            // casing, and continues after it. For example, with Text "Program Files" and Pattern
            // "fil", the match is at 8, giving "Program ", then "Fil" in black, then "es" on the
            // next pass, which finds no match.
            while (!String.IsNullOrEmpty(workText))
            {
                var index = workText.ToLower().IndexOf(workPattern, StringComparison.InvariantCulture);

                // An empty pattern never counts as a match, so the whole text becomes one gray
                // run. A match at position 0 adds an empty gray run before the black one.
                if (index != -1 && !String.IsNullOrEmpty(workPattern)) 
                {
                    this.textBlock.Inlines.Add(GetRun(workText.Substring(0, index)));

                    this.textBlock.Inlines.Add(GetRun(workText.Substring(index, workPattern.Length), Brushes.Black));
                    
                    index += workPattern.Length;

                    workText = workText.Substring(index, workText.Length - index);
                }
                else
                {
                    this.textBlock.Inlines.Add(GetRun(workText));

                    workText = "";
                }
            }
        }

        private static Run GetRun(String text, Brush brush = null)
        {
            // Runs without a brush get DarkGray, and matched runs are passed Black.
            return new Run(text) { Foreground = brush ?? Brushes.DarkGray };
        }
    }
}
