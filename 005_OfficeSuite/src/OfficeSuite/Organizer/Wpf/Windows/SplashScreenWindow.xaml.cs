/*
 * Splash screen window whose content comes from its XAML, loaded by InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.Wpf.Windows
{
    /// <summary>
    /// Interaction logic for SplashScreenWindow.xaml
    /// </summary>
    public partial class SplashScreenWindow : MiraLor.SplashScreenWindowBase
    {
        public SplashScreenWindow()
        {
            InitializeComponent();
        }
    }
}
