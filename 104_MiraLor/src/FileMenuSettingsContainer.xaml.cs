/*
 * Fills both settings columns lazily, from factory-made views, the first time the control becomes
 * visible.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for FileMenuSettingsContainer.xaml
    /// </summary>
    public partial class FileMenuSettingsContainer : System.Windows.Controls.UserControl
    {
        public FileMenuSettingsContainer()
        {
            InitializeComponent();
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The content of column 1 doubles as the already-loaded flag, so later visibility
            // changes do nothing; if the factory returns null for column 1, creation runs again
            // the next time the control is shown.
            if (((bool)e.NewValue) && (xContentSettingsColumn1.Content == null))
            {
                xContentSettingsColumn1.Content = MSFactoryCreater.FactoryCreater.CreateFileMenuSettingsColumn1View();
                UserControl contentSettingsColumn2View = MSFactoryCreater.FactoryCreater.CreateFileMenuSettingsColumn2View();

                // Column 2 is optional: a null view leaves its content unset.
                if (contentSettingsColumn2View != null)
                {
                    xContentSettingsColumn2.Content = contentSettingsColumn2View;
                }
            }
        }
    }
}
