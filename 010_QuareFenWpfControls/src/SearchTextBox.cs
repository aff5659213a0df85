/*
 * Wraps a templated TextBox with a clear button: after the template applies, a click on
 * PART_ClearButton empties the inner text box, and focus on the control is forwarded to it.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuareFen.Wpf.Controls
{
    public class SearchTextBox : Control
    {
        public static readonly DependencyProperty SearchTextProperty =
            DependencyProperty.Register("SearchText", typeof(string), typeof(SearchTextBox));

        public string SearchText 
        {
            get => (string)GetValue(SearchTextProperty);
            set => SetValue(SearchTextProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The hard cast throws if PART_SearchTextBox exists but is not a TextBox; a missing
            // part gives null and skips all wiring.
            TextBox searchTextBox = (TextBox)this.GetTemplateChild("PART_SearchTextBox");

            if (searchTextBox != null)
            {
                Button clearButton = (Button)this.GetTemplateChild("PART_ClearButton");

                if (clearButton != null)
                {
                    clearButton.Click += new RoutedEventHandler((o, a) => {
                        searchTextBox.Clear();
                    });
                }

                this.GotFocus += new RoutedEventHandler((o, a) => {
                    searchTextBox.Focus();
                });
            }
        }
    }
}
