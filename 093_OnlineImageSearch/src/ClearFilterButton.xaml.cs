/*
 * A WPF button whose look and content come entirely from its XAML markup.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
namespace OnlineImageSearch
{
    public partial class ClearFilterButton : Button
    {
        public ClearFilterButton()
        {
            InitializeComponent();
        }
    }

}
