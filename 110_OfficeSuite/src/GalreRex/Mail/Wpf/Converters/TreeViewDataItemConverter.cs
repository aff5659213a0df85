/*
 * Converts tree view event arguments into command payloads: the raw item, a CreateNewFolderContext
 * holding parent and name, or a MoveFolderContext holding the folder and its new parent.
 */
using System;
using OfficeSuite.Organizer.Wpf.Events;

namespace GalreRex.Mail.Wpf.Converters
{
    public class TreeViewDataItemConverter : EventArgsConverterBase<TreeViewDataItemEventArgs>
    {
        protected override object Convert(TreeViewDataItemEventArgs value, object parameter)
        {
            return value.Item;
        }
    }

    public class TreeViewDataItemCreatedConverter : EventArgsConverterBase<TreeViewItemCreatedEventArgs>
    {
        protected override object Convert(TreeViewItemCreatedEventArgs value, object parameter)
        {
            // The as cast gives a null Parent, not an exception, when the event's parent is not a
            // TreeViewItemViewModel.
            return new CreateNewFolderContext { Parent = value.Parent as ViewModels.TreeViewItemViewModel, Name = value.Name };
        }
    }

    public class TreeViewDataItemMovedConverter : EventArgsConverterBase<TreeViewDataItemMovedEventArgs>
    {
        protected override object Convert(TreeViewDataItemMovedEventArgs value, object parameter)
        {
            // Both casts likewise leave a field null when the object is not a
            // TreeViewItemViewModel.
            return new MoveFolderContext
            {
                Folder = value.ItemMoved as ViewModels.TreeViewItemViewModel,
                NewParent = value.NewParent as ViewModels.TreeViewItemViewModel
            };
        }
    }
}
