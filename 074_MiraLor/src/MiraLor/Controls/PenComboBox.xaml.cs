/*
 * Code-behind for a pen combo box that gives its instances a default automation id and defines
 * PenImage, a string attached property any element can carry.
 */
using System.Windows;
using System.Windows.Automation;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for PenComboBox.xaml
    /// </summary>
    public partial class PenComboBox
    {
        public static readonly DependencyProperty PenImageProperty = DependencyProperty.RegisterAttached("PenImage", typeof(string), typeof(PenComboBox));

        static PenComboBox()
        {
            // Overriding the metadata default, rather than setting a value, lets each instance
            // report this id unless markup sets its own.
            AutomationProperties.AutomationIdProperty.OverrideMetadata(typeof(PenComboBox),
                new FrameworkPropertyMetadata("PenCombo"));
        }

        public PenComboBox()
        {
            InitializeComponent();
        }

        public static string GetPenImage(DependencyObject obj)
        {
            return (string)obj.GetValue(PenImageProperty);
        }

        public static void SetPenImage(DependencyObject obj, string value)
        {
            obj.SetValue(PenImageProperty, value);
        }
    }
}
