/*
 * Account picker built on a tree view. On first load it expands each top-level account node. It
 * then stores the folder view model of the most recently selected node in the LastSelectedFolder
 * dependency property, so callers or bindings can read the chosen folder.
 */
using OfficeSuite.Contacts.Wpf.Controls.TreeView;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Contacts.Wpf.Views;

/// <summary>
/// Interaction logic for ContactsPickerView.xaml
/// </summary>
public partial class ContactsPickerView
{
    public ContactsPickerView()
    {
        InitializeComponent();

        Loaded += ContactsPickerView_Loaded;
    }

    private void ContactsPickerView_Loaded(object sender, RoutedEventArgs e)
    {
        // Unsubscribing makes the expansion run only on the first Loaded event; later reloads keep
        // whatever the user collapsed.
        Loaded -= ContactsPickerView_Loaded;

        // we expand all account nodes
        foreach (var sharpTreeNode in this.treeView.Root.Children)
        {
            if (sharpTreeNode is ContactsAccountItemNode accountNode)
            {
                accountNode.IsExpanded = true;
            }
        }
    }

    private void TreeView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Only the first newly selected node is used. A change that only removes the selection
        // leaves LastSelectedFolder as it was.
        if (e.AddedItems.Count > 0)
        {
            ContactsAccountItemNode accountNode = e.AddedItems[0] as ContactsAccountItemNode;

            // The 'as' cast gives null when the node's view model is not a folder, so the property
            // can be reset to null.
            LastSelectedFolder = accountNode.ViewModel as ContactsFolderViewModel;
        }
    }

    /// <summary>
    /// Registered without metadata, so the property starts as null.
    /// </summary>
    public static readonly DependencyProperty LastSelectedFolderProperty =
        DependencyProperty.Register("LastSelectedFolder",
            typeof(ContactsFolderViewModel), typeof(ContactsPickerView));

    public ContactsFolderViewModel LastSelectedFolder
    {
        get => GetValue(LastSelectedFolderProperty) as ContactsFolderViewModel;
        set => SetValue(LastSelectedFolderProperty, value);
    }
}
