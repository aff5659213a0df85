/*
 * Menu item that refreshes its TOC preview each time its view becomes visible, assuming its Header
 * holds a TOCPreviewViewModel.
 */
using System.Windows;
using Telerik.Windows.Controls;
using Word;
using WordApp.ViewModels;

namespace WordApp
{
    public partial class TOCPreviewMenuItem : RadMenuItem
    {
        public TOCPreviewMenuItem()
        {
            InitializeComponent();
        }

        private void TOCPreviewView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue arrives boxed, so it is unboxed to bool; the `as` cast with `?.` quietly
            // skips headers of any other type.
            if ((bool)e.NewValue)
            {
                (Header as TOCPreviewViewModel)?.RefreshTOCPreview();
            }
        }
    }
}
