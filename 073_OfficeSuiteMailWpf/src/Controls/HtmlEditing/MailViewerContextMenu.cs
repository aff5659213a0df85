/*
 * Builds and shows the right-click menu for the mail viewer, with Copy, Select All and Print
 * items. The constructor takes the menu style, item styles and two image loaders from application
 * resources. Show queues work on the UI dispatcher that fills the menu from the click parameters,
 * attaches it to Owner and opens it at the click point. Owner must be set before Show, because it
 * is the data context, the command target of every item and the reference for placement and
 * right-to-left mirroring.
 */
using MiraLor.Localization;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.MailViewer;
using System.Windows;
using Telerik.Windows.Controls;

namespace OfficeSuite.Mail.Wpf.Controls.HtmlEditing
{
    public class MailViewerContextMenu : IBrowserContextMenu
    {
        /// <summary>
        /// The same supplied menu instance is reused by every Show; only its items and offsets
        /// change.
        /// </summary>
        private readonly RadContextMenu contextMenu;

        private readonly ILocalization localization;
        /// <summary>
        /// Two loaders serve different icon sets: Copy and Select All icons come from the common
        /// loader, the print icon from this one.
        /// </summary>
        private readonly DpiAwareImageLoader oceanImageLoader;
        private readonly DpiAwareImageLoader commonImageLoader;

        private readonly Style contextMenuItemStyle;
        private readonly Style contextMenuSeparatorItemStyle;

        public MailViewerContextMenu(RadContextMenu contextMenu)
        {
            this.contextMenu = contextMenu;
            localization = new Localization();
            oceanImageLoader = (DpiAwareImageLoader)Application.Current.Resources["DpiAwareImageLoader"];
            commonImageLoader = (DpiAwareImageLoader)Application.Current.Resources["CommonDotNetDpiAwareImageLoader"];
            this.contextMenu.Style = (Style)Application.Current.Resources["OfficeContextMenuStyle"];

            contextMenuItemStyle = (Style)Application.Current.Resources["OfficeMenuItemStyle"];
            contextMenuSeparatorItemStyle = (Style)Application.Current.Resources["OfficeMenuSeparatorItemStyle"];
        }

        public FrameworkElement Owner { get; set; }

        public void Show(ContextMenuParams contextMenuParams)
        {
            // InvokeAsync lets Show be called from a thread other than the UI thread; Show returns
            // before the menu is built or opened.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                contextMenu.DataContext = Owner;
                BuildContextMenu(contextMenuParams);
                // Attaching the menu to Owner makes Owner the element it opens for, so the
                // Relative placement offsets set in BuildContextMenu are measured from Owner.
                RadContextMenu.SetContextMenu(Owner, contextMenu);
                contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
                contextMenu.IsOpen = true;
            });
        }

        private void BuildContextMenu(ContextMenuParams contextMenuParams)
        {
            // Clearing first keeps items from piling up when the menu is shown again.
            contextMenu.Items.Clear();

            // Copy receives the selected text as its command parameter; Select All and Print pass
            // null.
            var copy = CreateRadMenuItem(localization.Localize("OSM_MailEditorCopy"), MailViewerCommands.Copy,
                contextMenuParams.SelectionText, Owner);

            copy.Icon = LoadImage(commonImageLoader, "Copy");
            contextMenu.Items.Add(copy);

            contextMenu.Items.Add(CreateSeparator());

            var selectAll = CreateRadMenuItem(localization.Localize("OSM_MailEditorSelectAll"),
                MailViewerCommands.SelectAll, null, Owner);

            selectAll.Icon = LoadImage(commonImageLoader, "SelectAll");
            contextMenu.Items.Add(selectAll);

            contextMenu.Items.Add(CreateSeparator());

            var print = CreateRadMenuItem(localization.Localize("OSM_MailEditorPrint"), MailViewerCommands.Print, null,
                Owner);

            print.Icon = LoadImage(oceanImageLoader, "print");
            contextMenu.Items.Add(print);

            contextMenu.VerticalOffset = contextMenuParams.Y;
            contextMenu.HorizontalOffset = contextMenuParams.X;
            // In right-to-left layout the horizontal offset is mirrored: with Owner 800 wide and a
            // click at X 100, the offset becomes 700.
            if (Owner.FlowDirection == FlowDirection.RightToLeft)
                contextMenu.HorizontalOffset = Owner.ActualWidth - contextMenuParams.X;
            else
                contextMenu.HorizontalOffset = contextMenuParams.X;
        }

        private RadMenuItem CreateRadMenuItem(string header, System.Windows.Input.ICommand command,
            object commandParameter, IInputElement commandTarget)
        {
            return new RadMenuItem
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
            return new RadMenuSeparatorItem { Style = contextMenuSeparatorItemStyle };
        }

        /// <summary>
        /// Stretch None keeps the icon at the size the loader returns instead of scaling it to the
        /// menu slot.
        /// </summary>
        private System.Windows.Controls.Image LoadImage(DpiAwareImageLoader loader, string imageKey)
        {
            return new System.Windows.Controls.Image
            {
                Source = loader.LoadImage(imageKey),
                Stretch = System.Windows.Media.Stretch.None
            };
        }
    }
}
