/*
 * Handles keys, context-menu opening and loading for an attachment list. Ctrl+C puts the selected
 * attachment view models on the clipboard through an injected data-object factory. Ctrl+V forwards
 * pasted file paths to a compose-email view model, and Delete asks it to remove the selected
 * attachments. Loading enables dropping on the window only while composing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommonServiceLocator;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Mail.Wpf.Core.DragAndDrop;
using OfficeSuite.Framework.Wpf;

namespace OfficeSuite.Mail.Wpf.Views;

public partial class AttachmentsView : UserControl
{
    private readonly IAsyncDataObjectFactory dataObjectFactory;
    private readonly IClipboard clipboard;

    /// <summary>
    /// XAML calls this parameterless constructor, which gets both dependencies from the global
    /// service locator.
    /// </summary>
    public AttachmentsView() : this(
        ServiceLocator.Current.GetInstance<IAsyncDataObjectFactory>(),
        ServiceLocator.Current.GetInstance<IClipboard>())
    {
    }
        
    public AttachmentsView(
        IAsyncDataObjectFactory dataObjectFactory,
        IClipboard clipboard)
    {
        this.dataObjectFactory = dataObjectFactory;
        this.clipboard = clipboard;
            
        InitializeComponent();
    }

    private void AttachmentItems_OnKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
        {
            var items = new List<MailAttachmentViewModel>();
            foreach (var item in attachmentItems.SelectedItems)
            {
                items.Add(item as MailAttachmentViewModel);
            }
            clipboard.SetDataObject(dataObjectFactory.Create(items), false);
        }

        // Paste and Delete act only when the DataContext is a ComposeEmailViewModel; otherwise the
        // null-conditional calls do nothing.
        var composeEmailVm = DataContext as ComposeEmailViewModel;

        if (e.Key == Key.V && Keyboard.Modifiers == ModifierKeys.Control)
        {
            var data = clipboard.GetDataObject().GetData(DataFormats.FileDrop);

            // Only a non-empty FileDrop string array of file paths is forwarded; any other
            // clipboard content gives no array and is ignored.
            if (data is string[] dataList && dataList.Any())
            {
                composeEmailVm?.OnFileListDropped(dataList);
            }
        }

        if (e.Key == Key.Delete)
        {
            composeEmailVm?.RemoveSelectedAttachments();
        }
    }
        
    /// <summary>
    /// Each time the context menu opens, a data context that implements IAttachmentEvents is asked
    /// to raise its attachment-related events; any other context is skipped.
    /// </summary>
    private void AttachmentsViewContextMenu_OnOpened(object sender, RoutedEventArgs e)
    {
        (this.DataContext as IAttachmentEvents)?.RaiseAttachmentRelatedEvents();
    }
        
    private void AttachmentsView_OnLoaded(object sender, RoutedEventArgs e)
    {
        var window = Window.GetWindow(this);

        // GetWindow returns null while the control has no host window, and dropping is turned on
        // only for compose mode.
        if (window != null && DataContext is ComposeEmailViewModel)
        {
            window.AllowDrop = true;
        }
    }
}
