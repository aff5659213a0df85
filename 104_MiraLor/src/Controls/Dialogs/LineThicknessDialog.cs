using System.Windows;
using System.Windows.Controls;
using QuareFen.Wpf.Dialogs;

namespace MiraLor.Controls.Dialogs
{
    /// <summary>
    /// Lets the user pick a custom line thickness between a minimum and a maximum, in steps; OK
    /// writes the value to the implementer's LineThickness.
    /// </summary>
    public class LineThicknessDialog : DialogWindow2
    {
        private readonly ILineThicknessImplementer mImplementer;
        private readonly ComboBox mValues = new ComboBox { Margin = new Thickness(8) };

        public LineThicknessDialog(double minimum, double maximum, double step, ILineThicknessImplementer implementer)
        {
            mImplementer = implementer;
            for (double value = minimum; value <= maximum; value += step)
            {
                mValues.Items.Add(value);
                if (value <= implementer.LineThickness)
                {
                    mValues.SelectedItem = value;
                }
            }

            var ok = new Button { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(8) };
            ok.Click += (sender, e) =>
            {
                if (mValues.SelectedItem is double thickness)
                {
                    mImplementer.LineThickness = thickness;
                }
                DialogResult = true;
            };
            var cancel = new Button { Content = "Cancel", IsCancel = true, MinWidth = 75, Margin = new Thickness(8) };

            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            var panel = new StackPanel();
            panel.Children.Add(mValues);
            panel.Children.Add(buttons);
            Content = panel;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }
    }
}
