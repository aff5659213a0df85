using System.Windows;
using System.Windows.Controls;

namespace GalreRex.Mail.Wpf.Windows
{
    /// <summary>
    /// Interaction logic for ActivitiesWindow.xaml
    /// </summary>
    public partial class ActivitiesWindow
    {
        public ActivitiesWindow()
        {
            // Builds the window from its XAML; the activities overview has no code-behind logic.
            InitializeComponent();
        }
    }
}
