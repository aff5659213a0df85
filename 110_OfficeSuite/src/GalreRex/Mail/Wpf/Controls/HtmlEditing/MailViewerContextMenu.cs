/*
 * Shows a styled WPF context menu for a mail view with Copy, Select All and Print entries. The
 * constructor reads the menu styles and two image loaders from application resources once. Show
 * then switches to the UI dispatcher, rebuilds the items on every call, attaches the menu to Owner
 * and opens it at the reported click point. Every item sends its command to Owner, and only Copy
 * passes a parameter, which is the selected text. Owner must be set before Show, because it serves
 * as data context, command target and reference for right-to-left placement.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MiraLor.Localization;
using GalreRex.Framework.Wpf;
using GalreRex.Mail.Cef;
using GalreRex.Mail.MailViewer;
using Telerik.Windows.Controls;

namespace GalreRex.Mail.Wpf.Controls.HtmlEditing
{
    public class MailViewerContextMenu : IBrowserContextMenu
    {
        private readonly RadContextMenu contextMenu;
        private readonly ILocalization localization;
        private readonly DpiAwareImageLoader oceanImageLoader;
        private readonly DpiAwareImageLoader commonImageLoader;
        private readonly Style contextMenuItemStyle;
        private readonly Style contextMenuSeparatorItemStyle;

        public MailViewerContextMenu(RadContextMenu contextMenu)
        {
            this.contextMenu = contextMenu;

            localization = new Localization();
            // The loaders and styles are read from application-wide resources once per instance,
            // so those dictionaries must already be loaded when the menu is constructed.
            oceanImageLoader = (DpiAwareImageLoader)Application.Current.Resources["DpiAwareImageLoader"];
            commonImageLoader = (DpiAwareImageLoader)Application.Current.Resources["CommonDotNetDpiAwareImageLoader"];

            this.contextMenu.Style = (Style)Application.Current.Resources["OfficeContextMenuStyle"];
            contextMenuItemStyle = (Style)Application.Current.Resources["OfficeMenuItemStyle"];
            contextMenuSeparatorItemStyle = (Style)Application.Current.Resources["OfficeMenuSeparatorItemStyle"];
        }

        public FrameworkElement Owner { get; set; }

        public void Show(ContextMenuParams contextMenuParams)
        {
            // InvokeAsync lets Show be called from any thread, but the menu is built and opened
            // later on the UI thread, so Show returns before the menu appears.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                contextMenu.DataContext = Owner;
                BuildContextMenu(contextMenuParams);
                RadContextMenu.SetContextMenu(Owner, contextMenu);

                contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
                // With Relative placement, the offsets set in BuildContextMenu are measured from
                // the top-left corner of the placement target rather than from the mouse or the
                // screen.
                contextMenu.IsOpen = true;
            });
        }

        private void BuildContextMenu(ContextMenuParams contextMenuParams)
        {
            // Items are cleared first so that repeated Show calls do not pile up duplicate
            // entries.
            contextMenu.Items.Clear();

            // The selection text is captured when the menu is built, so Copy acts on the text
            // selected at right-click time; Select All and Print pass null.
            var copyItem = CreateRadMenuItem(localization.Localize("OSM_MailEditorCopy"), MailViewerCommands.Copy,
                contextMenuParams.SelectionText, Owner);
            copyItem.Icon = LoadImage(commonImageLoader, "Copy");
            contextMenu.Items.Add(copyItem);
            contextMenu.Items.Add(CreateSeparator());

            var selectAllItem = CreateRadMenuItem(localization.Localize("OSM_MailEditorSelectAll"),
                MailViewerCommands.SelectAll, null, Owner);
            selectAllItem.Icon = LoadImage(commonImageLoader, "SelectAll");
            contextMenu.Items.Add(selectAllItem);
            contextMenu.Items.Add(CreateSeparator());

            var printItem = CreateRadMenuItem(localization.Localize("OSM_MailEditorPrint"),
                MailViewerCommands.Print, null, Owner);
            printItem.Icon = LoadImage(oceanImageLoader, "print");
            contextMenu.Items.Add(printItem);

            contextMenu.VerticalOffset = contextMenuParams.Y;
            contextMenu.HorizontalOffset = contextMenuParams.X;
            // In right-to-left layout the x offset is mirrored against the owner's width, so X 100
            // on an owner 800 wide gives an offset of 700.
            if (Owner.FlowDirection == FlowDirection.RightToLeft)
            {
                contextMenu.HorizontalOffset = Owner.ActualWidth - contextMenuParams.X;
            }
            else
            {
                contextMenu.HorizontalOffset = contextMenuParams.X;
            }
        }

        private RadMenuItem CreateRadMenuItem(string header, ICommand command, object commandParameter, IInputElement commandTarget)
        {
            return new RadMenuItem()
            {
                Header = header,
                Command = command,
                CommandParameter = commandParameter,
                CommandTarget = commandTarget,
                Style = contextMenuItemStyle
            };
        }

        private RadMenuSeparatorItem CreateSeparator()
        {
            return new RadMenuSeparatorItem
            {
                Style = contextMenuSeparatorItemStyle
            };
        }

        /// <summary>
        /// Stretch.None shows the loaded image at its natural size instead of stretching it to fill
        /// the icon slot.
        /// </summary>
        private Image LoadImage(DpiAwareImageLoader loader, string imageKey)
        {
            return new Image
            {
                Source = loader.LoadImage(imageKey),
                Stretch = Stretch.None
            };
        }
    }
}
