/*
 * Code-behind for a gradient fill panel that resets selections in its list and combo boxes. Delete
 * is passed to a command looked up by name on the data context through reflection. Any data
 * context with an ICommand property called RemoveGradientStopCmd works, and errors are logged
 * instead of thrown.
 */
using QuareFen.Logging;
using QuareFen.Wpf.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for GradientFillView.xaml
    /// </summary>
    public partial class GradientFillView : UserControl
    {
        public GradientFillView()
        {
            InitializeComponent();
        }

        private void Gradients_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Avoid double click of the same item while the dropdown is open
            if (GradientsDropDownButton.IsOpen)
            {
                if (sender is ListBox listBox)
                {
                    // Clearing the selection lets the same item be picked again. It re-enters this
                    // handler, where setting null again changes nothing.
                    listBox.SelectedItem = null;
                    GradientsDropDownButton.IsOpen = false;
                }
            }
        }

        private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // If the property is missing or is not an ICommand, nothing runs.
                if (DataContext?.GetType()?.GetProperty("RemoveGradientStopCmd")?.GetValue(DataContext) is ICommand command)
                {
                    command.Execute(null);
                }
            }
            catch (Exception ex)
            {
                Log.WriteRelease("Gradient fill view", $"Could not delete gradient stop. Error:{ex.Message}");
            }
        }

        private void RadRibbonComboBox_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A new data context starts the combo with no selection.
            if (sender is ComboBox combo)
                combo.SelectedItem = null;
        }

        private void GradientType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changing the gradient type clears the selection in both direction combos.
            RadialOrRectGradientDirectionCombo.SelectedItem = null;
            LinearGradientDirectionnCombo.SelectedItem = null;
        }
    }
}
