/*
 * Hosts the New page and creates its FileMenuNewFile content lazily, the first time the control
 * becomes visible.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiraLor
{
    public partial class FileMenuNewContainer : UserControl
    {
        public FileMenuNewContainer()
        {
            InitializeComponent();
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The null check keeps a single instance across later show and hide cycles instead of
            // rebuilding it on each show.
            if ((bool)e.NewValue && xContentNewFile.Content as FileMenuNewFile == null)
            {
                if (new FileMenuNewFile() is UserControl fileNewControl)
                {
                    xContentNewFile.Content = fileNewControl;
                }
            }
        }
    }
}
