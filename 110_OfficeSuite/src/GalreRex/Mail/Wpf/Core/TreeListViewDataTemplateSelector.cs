/*
 * Gives TreeViewItemViewModel items the folder template and AccoutRootTreeItemViewModel items the
 * root template, both set through the two properties below.
 */
using GalreRex.Mail.Wpf.ViewModels;
using System.Windows;
using System.Windows.Controls;


namespace GalreRex.Mail.Wpf.Core
{
    class TreeListViewDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is TreeViewItemViewModel)
            {
                return FolderItemDataTemplate;
            }
            else if (item is AccoutRootTreeItemViewModel)
            {
                return RootItemDataTemplate;
            }
            // Any other item gets null, so this selector picks no template for it.
            return null;
        }

        public DataTemplate RootItemDataTemplate { get; set; }
        public DataTemplate FolderItemDataTemplate { get; set; }
    }
}
