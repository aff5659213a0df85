/*
 * Fills a Telerik RadContextMenu for the mail editor each time one is requested and opens it at
 * the clicked point. Show posts its work to the application dispatcher, where the DataContext is
 * set to Owner, the items are rebuilt from the ContextMenuParams, and the menu is attached to
 * Owner and opened. Every item runs an HtmlEditorCommands command targeted at Owner, so Owner must
 * be set before Show is called. Styles and image loaders are read from application resources once,
 * in the constructor.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GalreRex.Framework.Wpf;
using GalreRex.Mail.Cef;
using Telerik.Windows.Controls;
using MiraLor;

namespace GalreRex.Mail.Core
{
    public class MailEditorContextMenu : IBrowserContextMenu
    {
        /// <summary>
        /// One menu instance is reused across openings, and BuildContextMenu replaces its items
        /// each time.
        /// </summary>
        private readonly RadContextMenu contextMenu;
        private readonly MiraLor.Localization.ILocalization localization;
        private readonly DpiAwareImageLoader oceanImageLoader;
        private readonly DpiAwareImageLoader commonImageLoader;
        private readonly Style contextMenuItemStyle;
        private readonly Style contextMenuSeparatorItemStyle;

        /// <summary>
        /// Each cast throws if its resource key holds an object of another type. The menu's own
        /// style is applied here once, not on every opening.
        /// </summary>
        public MailEditorContextMenu(RadContextMenu contextMenu)
        {
            this.contextMenu = contextMenu;
            this.localization = new MiraLor.Localization.Localization();
            this.oceanImageLoader = (DpiAwareImageLoader)Application.Current.Resources["DpiAwareImageLoader"];
            this.commonImageLoader = (DpiAwareImageLoader)Application.Current.Resources["CommonDotNetDpiAwareImageLoader"];
            this.contextMenu.Style = (Style)Application.Current.Resources["OfficeContextMenuStyle"];
            this.contextMenuItemStyle = (Style)Application.Current.Resources["OfficeMenuItemStyle"];
            this.contextMenuSeparatorItemStyle = (Style)Application.Current.Resources["OfficeMenuSeparatorItemStyle"];
        }

        public FrameworkElement Owner { get; set; }

        public void Show(ContextMenuParams contextMenuParams)
        {
            // Runs on the UI thread, where the WPF menu objects have to be touched. Show returns
            // before the menu has been built or opened.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // Before displaying the ContextMenu, we set it's DataContext to the Owner (aka the context in which it was called)
                // otherwise all bindings will be resolved relative to the RadWebBrowser
                this.contextMenu.DataContext = Owner;

                this.BuildContextMenu(contextMenuParams);
                RadContextMenu.SetContextMenu(Owner, this.contextMenu);
                this.contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
                this.contextMenu.IsOpen = true;
            });
        }

        private void BuildContextMenu(ContextMenuParams contextMenuParams)
        {
            // Clearing first stops items from the previous opening from piling up.
            this.contextMenu.Items.Clear();

            // Cut and Copy receive the selected text as their parameter, while Paste, Select All
            // and Print receive null.
            var cutItem = CreateRadMenuItem(localization.Localize("OSM_MailEditorCut"), HtmlEditorCommands.Cut, contextMenuParams.SelectionText, Owner);
            cutItem.Icon = LoadImage(commonImageLoader, "Cut");
            this.contextMenu.Items.Add(cutItem);

            var copyItem = CreateRadMenuItem(localization.Localize("OSM_MailEditorCopy"), HtmlEditorCommands.Copy, contextMenuParams.SelectionText, Owner);
            copyItem.Icon = LoadImage(commonImageLoader, "Copy");
            this.contextMenu.Items.Add(copyItem);

            var pasteItem = CreateRadMenuItem(localization.Localize("OSM_MailEditorPaste"), HtmlEditorCommands.Paste, null, Owner);
            pasteItem.Icon = LoadImage(commonImageLoader, "Paste");
            this.contextMenu.Items.Add(pasteItem);

            this.contextMenu.Items.Add(CreateSeparator());

            var selectAllItem = CreateRadMenuItem(localization.Localize("OSM_MailEditorSelectAll"), HtmlEditorCommands.SelectAll, null, Owner);
            selectAllItem.Icon = LoadImage(commonImageLoader, "SelectAll");
            this.contextMenu.Items.Add(selectAllItem);

            this.contextMenu.Items.Add(CreateSeparator());

            // Undo and Redo receive the editor's EditState as their parameter.
            var undoItem = CreateRadMenuItem(localization.Localize("OSM_MailEditorUndo"), 
              HtmlEditorCommands.Undo, contextMenuParams.EditState, Owner);
            undoItem.Icon = LoadImage(commonImageLoader, "UndoLastAction");
            this.contextMenu.Items.Add(undoItem);

            var redoItem = CreateRadMenuItem(localization.Localize("OSM_MailEditorRedo"),
              HtmlEditorCommands.Redo, contextMenuParams.EditState, Owner);
            redoItem.Icon = LoadImage(commonImageLoader, "RedoLastAction");
            this.contextMenu.Items.Add(redoItem);

            this.contextMenu.Items.Add(CreateSeparator());

            var printItem = CreateRadMenuItem(localization.Localize("OSM_MailEditorPrint"), HtmlEditorCommands.Print, null, Owner);
            printItem.Icon = LoadImage(oceanImageLoader, "print");
            this.contextMenu.Items.Add(printItem);

            // DictionarySuggestions must not be null. Each suggestion is both the label and the
            // ReplaceMisspelling parameter, so clicking one passes that exact word.
            if (contextMenuParams.DictionarySuggestions.Any())
            {
                this.contextMenu.Items.Add(CreateSeparator());
                foreach (var suggestion in contextMenuParams.DictionarySuggestions)
                {
                    var suggestionItem = CreateRadMenuItem(suggestion, HtmlEditorCommands.ReplaceMisspelling, suggestion, Owner);
                    this.contextMenu.Items.Add(suggestionItem);
                }
            }
            
            // Add to dictionary appears only when a misspelled word was reported, and it receives
            // that word.
            if (!string.IsNullOrEmpty(contextMenuParams.MisspelledWord))
            {
                this.contextMenu.Items.Add(CreateSeparator());
                var addToDictionaryItem = CreateRadMenuItem(localization.Localize("OSM_MailEditorAddToDictionary"), HtmlEditorCommands.AddWordToDictionary, contextMenuParams.MisspelledWord, Owner);
                this.contextMenu.Items.Add(addToDictionaryItem);
            }

            this.contextMenu.VerticalOffset = contextMenuParams.Y;

            // With right-to-left flow the horizontal offset is measured from the mirrored edge,
            // e.g. Owner 800 wide and a click at X 200 gives an offset of 600.
            if (Owner.FlowDirection == FlowDirection.RightToLeft)
            {
                this.contextMenu.HorizontalOffset = Owner.ActualWidth - contextMenuParams.X;
            }
            else
            {
                this.contextMenu.HorizontalOffset = contextMenuParams.X;
            }
        }

        private RadMenuItem CreateRadMenuItem(string header, ICommand command, object commandParameter, IInputElement commandTarget)
        {
            return new RadMenuItem
            {
                Header = header,
                Command = command,
                CommandParameter = commandParameter,
                CommandTarget = commandTarget,
                Style = this.contextMenuItemStyle,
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
        /// Stretch.None keeps each icon at the size the DPI-aware loader produced.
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
