/*
 * Window that closes itself whenever its state-change handler sees any state other than Normal,
 * such as minimized or maximized, rather than staying open in that state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QuareFen.Wpf.Windows;
using WindowState = System.Windows.WindowState;

namespace SynchronizerApp.Windows
{
    /// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
public partial class MainWindow : OfficeSuiteWindow
{
    public MainWindow()
    {
        InitializeComponent();
    }

    private void MainWindow_OnStateChanged(object sender, EventArgs e)
    {
        if (WindowState != WindowState.Normal)
        {
            Close();
        }
    }
}
}
