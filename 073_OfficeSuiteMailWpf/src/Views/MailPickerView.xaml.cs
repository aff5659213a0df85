/*
 * A WPF picker view that records the account or folder node last selected in its tree and exposes
 * that node's view model through a dependency property. On its first load it expands each
 * top-level account node so its folders are visible.
 */
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Mail.Wpf.Controls.TreeView;

namespace OfficeSuite.Mail.Wpf.Views;

public partial class MailPickerView
{
    public static readonly DependencyProperty LastSelectedFolderProperty = DependencyProperty.Register(
        nameof(LastSelectedFolder),
        typeof(MailAccountItemViewModel),
        typeof(MailPickerView));

    public MailPickerView()
    {
        InitializeComponent();

        Loaded += MailPickerView_Loaded;
    }

    private void MailPickerView_Loaded(object sender, RoutedEventArgs e)
    {
        // Unsubscribing here makes the expansion run only on the first Loaded event, not each time
        // the view re-enters the visual tree.
        Loaded -= MailPickerView_Loaded;

        foreach (var node in treeView.Root.Children)
        {
            if (node is MailAccountItemNode accountNode)
            {
                accountNode.IsExpanded = true;
            }
        }
    }

    private void TreeView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Only the first added item is used, and a selection change that adds nothing leaves the
        // previous value in place.
        if (e.AddedItems.Count > 0)
        {
            var mailFolderNode = e.AddedItems[0] as MailAccountItemNode;
            LastSelectedFolder = mailFolderNode.ViewModel;
        }
    }

    public MailAccountItemViewModel LastSelectedFolder
    {
        get => GetValue(LastSelectedFolderProperty) as MailAccountItemViewModel;
        set => SetValue(LastSelectedFolderProperty, value);
    }
}
