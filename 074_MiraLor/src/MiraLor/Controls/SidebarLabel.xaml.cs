/*
 * Label subclass whose code-behind only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace MiraLor.Controls
{
    public partial class SideBarLabel : Label
    {
        public SideBarLabel()
        {
            InitializeComponent();
        }
    }
}
