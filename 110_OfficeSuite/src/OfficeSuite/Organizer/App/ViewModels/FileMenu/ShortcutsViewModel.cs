/*
 * Builds the list of keyboard shortcuts shown by the shortcuts dialog and lets that dialog close
 * itself. At construction, FillShortcuts adds one ShortcutViewModel per call. Each row pairs a
 * localized action name with gesture text that GetShortcut reads through
 * EldaNix.Current.Resources. This class fills the list once and never changes it afterwards.
 * CloseCommand asks the view to close through CloseInteraction.
 */
using MiraLor;
using MiraLor.Controls.Shortcuts.Models;
using MiraLor.Localization;
using MiraLor.Utils.Analytics;
using OfficeSuite.Framework;
using QuareFen.Wpf.InteractionRequest;
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.ObjectModel;
using System.Windows;

namespace OfficeSuite.Organizer.App.ViewModels.FileMenu
{
    public class ShortcutsViewModel : BindableBase
    {
        private readonly ILogger logger;
        private readonly ILocalization localization;

        /// <summary>
        /// The view listens to this request; raising it asks the view to close the dialog.
        /// </summary>
        public InteractionRequest CloseInteraction { get; } = new InteractionRequest();

        public ShortcutsViewModel(ILogger logger, ILocalization localization)
        {
            this.logger = logger;
            this.localization = localization;

            // Must exist before FillShortcuts runs, because AddShortcut appends to it.
            Shortcuts = new ObservableCollection<ShortcutViewModel>();

            // The raise is not awaited; its task is passed to Forget with the logger.
            CloseCommand = new DelegateCommand(() => CloseInteraction.RaiseAsync().Forget(logger));

            FillShortcuts();
        }

        public DelegateCommand CloseCommand { get; set; }

        private string GetShortcut(string shortcutResourceName)
        {
            // When the lookup yields null, this returns null and that row's Shortcut is left empty
            // instead of failing. Otherwise it returns the resource's ToString text.
            return EldaNix.Current.Resources[shortcutResourceName]?.ToString();
        }

        public ObservableCollection<ShortcutViewModel> Shortcuts { get; }


        private void FillShortcuts()
        {
            // Call order is display order, 61 rows in all. An action with two gestures gets two
            // rows with the same name; here OSM_ShortcutNewMail gets both the shared
            // create-new-item gesture and its own global one.
            AddShortcut(localization.Localize("OSM_ShortcutNewMail"), GetShortcut("CreateNewItemShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutNewMail"), GetShortcut("CreateNewMailGlobalShortcut"));
            // One resource key can back several actions. CreateNewItemShortcut appears under both
            // OSM_ShortcutNewMail and OSM_ShortcutNewEvent, so both rows show the same text.
            AddShortcut(localization.Localize("OSM_ShortcutNewEvent"), GetShortcut("CreateNewItemShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutNewEvent"), GetShortcut("CreateNewEventShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutNewMeeting"), GetShortcut("CreateNewMeetingShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutNewContact"), GetShortcut("CreateNewContactShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutSwitchAppModules"), GetShortcut("SwitchBetweenApplicationModulesShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutGoToToday"), GetShortcut("SelectTodayInCalendarShortcut"));
            // Mail-folder creation and calendar-folder creation share CreateNewFolderShortcut, so
            // these two rows differ only in name.
            AddShortcut(localization.Localize("OSM_ShortcutCreateMailFolder"), GetShortcut("CreateNewFolderShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutCreateCalendarFolder"), GetShortcut("CreateNewFolderShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutSyncMail"), GetShortcut("SyncShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutGotoSearch"), GetShortcut("FocusSearchShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutReply"), GetShortcut("ReplyShortcut"));
            // OpenShortcut1 and OpenShortcut2 are each listed for opening a mail and again for
            // opening an event, giving four rows from two resources.
            AddShortcut(localization.Localize("OSM_ShortcutOpenMail"), GetShortcut("OpenShortcut1"));
            AddShortcut(localization.Localize("OSM_ShortcutOpenMail"), GetShortcut("OpenShortcut2"));
            AddShortcut(localization.Localize("OSM_ShortcutOpenEvent"), GetShortcut("OpenShortcut1"));
            AddShortcut(localization.Localize("OSM_ShortcutOpenEvent"), GetShortcut("OpenShortcut2"));
            AddShortcut(localization.Localize("OSM_ShortcutReplyAll"), GetShortcut("ReplyAllShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutForward"), GetShortcut("ForwardShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutPrint"), GetShortcut("PrintShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutSelectAll"), GetShortcut("SelectAllShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutSelectInbox"), GetShortcut("SelectInboxShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutSelectOutbox"), GetShortcut("SelectOutboxShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutMoveJunkToInbox"), GetShortcut("MoveJunkToInboxShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutDisplayExternalBlockedContent"), GetShortcut("DisplayRemoteContentShortcut"));
            // Undo has one row, while redo and delete each have two, one per numbered resource.
            AddShortcut(localization.Localize("OSM_ShortcutUndo"), GetShortcut("UndoShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutRedo"), GetShortcut("RedoShortcut1"));
            AddShortcut(localization.Localize("OSM_ShortcutRedo"), GetShortcut("RedoShortcut2"));
            AddShortcut(localization.Localize("OSM_ShortcutDelete"), GetShortcut("DeleteShortcut1"));
            AddShortcut(localization.Localize("OSM_ShortcutDelete"), GetShortcut("DeleteShortcut2"));
            AddShortcut(localization.Localize("OSM_ShortcutPermanentDelete"), GetShortcut("DeletePermanentShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutArchiveMail"), GetShortcut("ArchiveShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutMarkAsReadMail"), GetShortcut("MarkAsReadShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutMarkAsUnreadMail"), GetShortcut("MarkAsUnreadShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutFlagMail"), GetShortcut("ToggleFlagShortcut1"));
            AddShortcut(localization.Localize("OSM_ShortcutFlagMail"), GetShortcut("ToggleFlagShortcut2"));
            AddShortcut(localization.Localize("OSM_ShortcutNextMail"), GetShortcut("SelectNextItemShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutSelectPreviousEmail"), GetShortcut("SelectPreviousItemShortcut"));
            // SendMailShortcut1 and SendMailShortcut2 are listed again further down for sending an
            // invitation.
            AddShortcut(localization.Localize("OSM_ShortcutSend"), GetShortcut("SendMailShortcut1"));
            AddShortcut(localization.Localize("OSM_ShortcutSend"), GetShortcut("SendMailShortcut2"));
            AddShortcut(localization.Localize("OSM_ShortcutSaveDraft"), GetShortcut("SaveShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutSendInvitation"), GetShortcut("SendMailShortcut1"));
            AddShortcut(localization.Localize("OSM_ShortcutSendInvitation"), GetShortcut("SendMailShortcut2"));
            AddShortcut(localization.Localize("OSM_ShortcutSaveEvent"), GetShortcut("SaveEventShortcut1"));
            AddShortcut(localization.Localize("OSM_ShortcutSaveEvent"), GetShortcut("SaveEventShortcut2"));
            // Only the first close-window gesture is listed, under discard changes. Cancel changes
            // has its own key.
            AddShortcut(localization.Localize("OSM_ShortcutDiscardChanges"), GetShortcut("CloseWindowShortcut1"));
            AddShortcut(localization.Localize("OSM_ShortcutCancelChanges"), GetShortcut("CancelChangesShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutManageEventRecurrence"), GetShortcut("ShowRecurrenceWindowShortcut"));
            // The editor formatting rows follow. Their keys are looked up the same way, so a key
            // that resolves to null yields a row with no gesture text.
            AddShortcut(localization.Localize("OSM_ShortcutBold"), GetShortcut("BoldShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutItalic"), GetShortcut("ItalicShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutUnderline"), GetShortcut("UnderlineShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutAlignParagraphLeft"), GetShortcut("AlignParagraphLeftShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutAlignParagraphRight"), GetShortcut("AlignParagraphRightShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutAlignParagraphCenter"), GetShortcut("AlignParagraphCenterShortcut"));
            // Some names come from tooltip and editor keys rather than OSM_Shortcut keys, but
            // Localize is called on them the same way.
            AddShortcut(localization.Localize("OSM_IndentTooltipDescriptionShort"), GetShortcut("IndentShortcut"));
            AddShortcut(localization.Localize("OSM_OutdentTooltipDescriptionShort"), GetShortcut("OutdentShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutLeftToRight"), GetShortcut("RightToLeftShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutRightToLeft"), GetShortcut("LeftToRightShortcut"));
            AddShortcut(localization.Localize("OSM_InsertHyperlinkToolTipHeader"), GetShortcut("InsertHyperlinkShortcut"));
            AddShortcut(localization.Localize("OSM_ShortcutHelp"), GetShortcut("HelpShortcut"));
            AddShortcut(localization.Localize("OSM_MailEditorPasteWithoutFormatting"), GetShortcut("PasteWithoutFormattingShortcut"));
        }

        /// <summary>
        /// Sets both values through the property setters and appends the row, which is why call
        /// order decides display order.
        /// </summary>
        private void AddShortcut(string name, string shortcut)
        {
            var shortcutItem = new ShortcutViewModel()
            {
                Name = name,
                Shortcut = shortcut
            };
            Shortcuts.Add(shortcutItem);
        }
    }
}
