/*
 * WPF user control whose code-behind does nothing beyond loading its XAML-declared content at
 * construction.
 */
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using QuareFen.Constants;
using QuareFen.Presentation;
using QuareFen.Wpf.Controls;

namespace MiraLor.Controls
{
    public partial class RibbonQuickAccessBarView : UserControl
    {
        public RibbonQuickAccessBarView()
        {
            // Builds the elements declared in the paired XAML, which must exist before any named
            // element is used.
            InitializeComponent();
        }
    }
}
