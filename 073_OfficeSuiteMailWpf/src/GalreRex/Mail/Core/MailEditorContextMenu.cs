/*
 * Builds and opens a styled right-click menu for an HTML mail editor. Show queues the work on the
 * WPF dispatcher. There the menu's data context is set to Owner, its items are rebuilt from the
 * click's parameters, and it is attached to Owner and opened at the click point. Each item runs an
 * HtmlEditorCommands command against Owner, with a parameter taken from those click parameters.
 * Styles and image loaders are read from application resources once, in the constructor, and the
 * one menu instance is reused for every Show.
 */
using MiraLor.Localization;
using GalreRex.Framework.Wpf;
using GalreRex.Mail.Cef;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace GalreRex.Mail.Core
{
    public class MailEditorContextMenu : IBrowserContextMenu
    {
        private readonly RadContextMenu contextMenu;
        private readonly ILocalization localization;
        /// <summary>
        /// Two loaders are kept because icons come from two resource sets: this one supplies only
        /// the print icon, and the common loader supplies all the others.
        /// </summary>
        private readonly DpiAwareImageLoader oceanImageLoader;
        private readonly DpiAwareImageLoader commonImageLoader;
        private readonly Style contextMenuItemStyle;
        private readonly Style contextMenuSeparatorItemStyle;

        public MailEditorContextMenu(RadContextMenu contextMenu)
        {
            this.contextMenu = contextMenu;
            localization = new Localization();
            oceanImageLoader = (DpiAwareImageLoader)Application.Current.Resources["DpiAwareImageLoader"];
            commonImageLoader = (DpiAwareImageLoader)Application.Current.Resources["CommonDotNetDpiAwareImageLoader"];
            // The style is set on the passed-in menu itself, so it stays applied across every
            // later rebuild.
            this.contextMenu.Style = (Style)Application.Current.Resources["OfficeContextMenuStyle"];
            contextMenuItemStyle = (Style)Application.Current.Resources["OfficeMenuItemStyle"];
            contextMenuSeparatorItemStyle = (Style)Application.Current.Resources["OfficeMenuSeparatorItemStyle"];
        }

        /// <summary>
        /// Must be set before Show. It is the menu's data context, the target of every command, and
        /// the width used to mirror the offset for right-to-left layout.
        /// </summary>
        public FrameworkElement Owner { get; set; }

        public void Show(ContextMenuParams contextMenuParams)
        {
            // InvokeAsync only queues the work, so Show returns before the menu is built or
            // opened, and callers off the UI thread still reach the menu on the dispatcher thread.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                contextMenu.DataContext = Owner;
                BuildContextMenu(contextMenuParams);
                // Attaching the menu to Owner with Relative placement makes the X and Y offsets
                // set in BuildContextMenu count from Owner's own origin.
                Telerik.Windows.Controls.RadContextMenu.SetContextMenu(Owner, contextMenu);
                contextMenu.Placement = PlacementMode.Relative;
                contextMenu.IsOpen = true;
            });
        }

        private void BuildContextMenu(ContextMenuParams contextMenuParams)
        {
            // The same menu instance is reused for every Show, so the old items are cleared before
            // the new set is built.
            contextMenu.Items.Clear();

            // Basic editing commands...
            var cutMenuItem = CreateRadMenuItem(
                localization.Localize("OSM_MailEditorCut"),
                HtmlEditorCommands.Cut,
                contextMenuParams.SelectionText,
                Owner);
            // Cut and Copy pass the selected text as their command parameter, while Paste, Select
            // All and Print pass null.
            cutMenuItem.Icon = LoadImage(commonImageLoader, "Cut");
            contextMenu.Items.Add(cutMenuItem);

            var copyMenuItem = CreateRadMenuItem(
                localization.Localize("OSM_MailEditorCopy"),
                HtmlEditorCommands.Copy,
                contextMenuParams.SelectionText,
                Owner);
            copyMenuItem.Icon = LoadImage(commonImageLoader, "Copy");
            contextMenu.Items.Add(copyMenuItem);

            var pasteMenuItem = CreateRadMenuItem(
                localization.Localize("OSM_MailEditorPaste"),
                HtmlEditorCommands.Paste,
                null,
                Owner);
            pasteMenuItem.Icon = LoadImage(commonImageLoader, "Paste");
            contextMenu.Items.Add(pasteMenuItem);

            // Separator...
            contextMenu.Items.Add(CreateSeparator());

            var selectAllMenuItem = CreateRadMenuItem(
                localization.Localize("OSM_MailEditorSelectAll"),
                HtmlEditorCommands.SelectAll,
                null,
                Owner);
            selectAllMenuItem.Icon = LoadImage(commonImageLoader, "SelectAll");
            contextMenu.Items.Add(selectAllMenuItem);

            // Separator...
            contextMenu.Items.Add(CreateSeparator());

            // Undo/redo commands...
            var undoMenuItem = CreateRadMenuItem(
                localization.Localize("OSM_MailEditorUndo"),
                HtmlEditorCommands.Undo,
                contextMenuParams.EditState,
                Owner);
            undoMenuItem.Icon = LoadImage(commonImageLoader, "UndoLastAction");
            contextMenu.Items.Add(undoMenuItem);

            // Undo and Redo both receive the same EditState object, so their commands read
            // whatever state they need from it.
            var redoMenuItem = CreateRadMenuItem(
                localization.Localize("OSM_MailEditorRedo"),
                HtmlEditorCommands.Redo,
                contextMenuParams.EditState,
                Owner);
            redoMenuItem.Icon = LoadImage(commonImageLoader, "RedoLastAction");
            contextMenu.Items.Add(redoMenuItem);

            // Separator...
            contextMenu.Items.Add(CreateSeparator());

            // Misc print command...
            var printMenuItem = CreateRadMenuItem(
                localization.Localize("OSM_MailEditorPrint"),
                HtmlEditorCommands.Print,
                null,
                Owner);
            // Print is the only icon loaded through the other loader, and its key is lowercase.
            printMenuItem.Icon = LoadImage(oceanImageLoader, "print");
            contextMenu.Items.Add(printMenuItem);

            // Spell check...
            if (contextMenuParams.DictionarySuggestions.Any())
            {
                // Separator...
                contextMenu.Items.Add(CreateSeparator());

                // Each suggestion becomes one item whose header and parameter are both the
                // suggested word, running ReplaceMisspelling. The separator is added only when
                // there is at least one suggestion, and a null list would make Any throw.
                foreach (var suggestion in contextMenuParams.DictionarySuggestions)
                {
                    var radMenuItem = CreateRadMenuItem(suggestion, HtmlEditorCommands.ReplaceMisspelling, suggestion, Owner);
                    contextMenu.Items.Add(radMenuItem);
                }
            }

            // The Add to Dictionary item appears whenever a misspelled word is reported, even when
            // there are no suggestions. The word itself is passed as the parameter.
            if (!string.IsNullOrEmpty(contextMenuParams.MisspelledWord))
            {
                // Separator...
                contextMenu.Items.Add(CreateSeparator());

                var dictionaryRadMenuItem = CreateRadMenuItem(localization.Localize("OSM_MailEditorAddToDictionary"), HtmlEditorCommands.AddWordToDictionary, contextMenuParams.MisspelledWord, Owner);
                contextMenu.Items.Add(dictionaryRadMenuItem);
            }

            // X and Y are used as offsets from Owner's origin. In right-to-left layout the
            // horizontal distance is measured from the other edge.
            contextMenu.VerticalOffset = contextMenuParams.Y;
            if (Owner.FlowDirection == FlowDirection.RightToLeft)
            {
                // This mirrors the click position for right-to-left layout. For example, with
                // Owner 800 wide and X = 100, the offset becomes 700.
                contextMenu.HorizontalOffset = Owner.ActualWidth - contextMenuParams.X;
            }
            else
            {
                contextMenu.HorizontalOffset = contextMenuParams.X;
            }
        }

        /// <summary>
        /// Every item shares one style, and commandTarget is always Owner here, so the commands
        /// route to the editor control.
        /// </summary>
        private RadMenuItem CreateRadMenuItem(string header, ICommand command, object commandParameter, IInputElement commandTarget)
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
        /// Stretch.None shows the icon at the size the loader returns instead of scaling it to the
        /// menu's icon slot.
        /// </summary>
        private Image LoadImage(DpiAwareImageLoader loader, string imageKey) =>
            new Image
            {
                Source = loader.LoadImage(imageKey),
                Stretch = Stretch.None
            };
    }
}
