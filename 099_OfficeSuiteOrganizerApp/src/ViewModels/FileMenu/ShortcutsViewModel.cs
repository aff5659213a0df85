/*
 * Builds the keyboard shortcuts list: the constructor creates the empty collection, wires a close
 * command, then fills the collection once from a fixed table of localized labels and shortcut
 * resource keys. Shortcut text is read from EldaNix.Current.Resources only at construction, so the
 * rows keep that text afterwards. Rows appear in call order; a label with two key combinations
 * gets two rows, and one resource key can back several labels.
 */
using EldaNix = MiraLor.EldaNix;
using OfficeSuite.Framework;
using OfficeSuite.Localization.Resources;
using Prism.Commands;
using Prism.Mvvm;
using QuareFen.Wpf.InteractionRequest;
using System.Collections.ObjectModel;

namespace OfficeSuite.Organizer.App.ViewModels.FileMenu;

public class ShortcutsViewModel : BindableBase
{
	/// <summary>
	/// Raised by CloseCommand with no notification object.
	/// </summary>
	public InteractionRequest CloseInteraction { get; } = new();

	/// <summary>
	/// Shortcuts must exist before FillShortcuts runs, since every AddShortcut call adds to it.
	/// </summary>
	public ShortcutsViewModel(ILogger logger)
	{
		Shortcuts = new ();
		// The raise is not awaited; Forget receives the logger.
		CloseCommand = new DelegateCommand(() => this.CloseInteraction.RaiseAsync().Forget(logger));
		this.FillShortcuts();
	}

	/// <summary>
	/// The public setter lets the command be replaced after construction.
	/// </summary>
	public DelegateCommand CloseCommand { get; set; }

	/// <summary>
	/// Returns the resource's ToString text, or null when the lookup yields null.
	/// </summary>
	private string GetShortcut(string shortcutResourceName)
	{
		return EldaNix.Current.Resources[shortcutResourceName]?.ToString();
	}

	/// <summary>
	/// Filled once in the constructor and never cleared here.
	/// </summary>
	public ObservableCollection<ShortcutViewModel> Shortcuts { get; }

	/// <summary>
	/// Each call adds one row in this order. Paired calls give one label two rows, and shared keys
	/// such as CreateNewItemShortcut, CreateNewFolderShortcut, OpenShortcut1/2 and
	/// SendMailShortcut1/2 show the same text under different labels.
	/// </summary>
	private void FillShortcuts()
	{
		// NewMail is listed with both the generic new-item shortcut and a mail-specific global
		// one; the next two rows do the same for events.
		this.AddShortcut(OfficeStrings.OSM_ShortcutNewMail, this.GetShortcut("CreateNewItemShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutNewMail, this.GetShortcut("CreateNewMailGlobalShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutNewEvent, this.GetShortcut("CreateNewItemShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutNewEvent, this.GetShortcut("CreateNewEventShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutNewMeeting, this.GetShortcut("CreateNewMeetingShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutNewContact, this.GetShortcut("CreateNewContactShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutSwitchAppModules, this.GetShortcut("SwitchBetweenApplicationModulesShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutGoToToday, this.GetShortcut("SelectTodayInCalendarShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutCreateMailFolder, this.GetShortcut("CreateNewFolderShortcut"));
		// Same folder shortcut as the mail folder row above.
		this.AddShortcut(OfficeStrings.OSM_ShortcutCreateCalendarFolder, this.GetShortcut("CreateNewFolderShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutSyncMail, this.GetShortcut("SyncShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutGotoSearch, this.GetShortcut("FocusSearchShortcut1"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutGotoSearch, this.GetShortcut("FocusSearchShortcut2"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutReply, this.GetShortcut("ReplyShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutOpenMail, this.GetShortcut("OpenShortcut1"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutOpenMail, this.GetShortcut("OpenShortcut2"));
		// The event rows reuse both open shortcuts from the mail rows.
		this.AddShortcut(OfficeStrings.OSM_ShortcutOpenEvent, this.GetShortcut("OpenShortcut1"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutOpenEvent, this.GetShortcut("OpenShortcut2"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutReplyAll, this.GetShortcut("ReplyAllShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutForward, this.GetShortcut("ForwardShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutPrint, this.GetShortcut("PrintShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutSelectAll, this.GetShortcut("SelectAllShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutSelectInbox, this.GetShortcut("SelectInboxShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutSelectOutbox, this.GetShortcut("SelectOutboxShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutMoveJunkToInbox, this.GetShortcut("MoveJunkToInboxShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutDisplayExternalBlockedContent, this.GetShortcut("DisplayRemoteContentShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutUndo, this.GetShortcut("UndoShortcut"));
		// Redo has two key combinations, so it gets two rows.
		this.AddShortcut(OfficeStrings.OSM_ShortcutRedo, this.GetShortcut("RedoShortcut1"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutRedo, this.GetShortcut("RedoShortcut2"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutDelete, this.GetShortcut("DeleteShortcut1"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutDelete, this.GetShortcut("DeleteShortcut2"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutPermanentDelete, this.GetShortcut("DeletePermanentShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutArchiveMail, this.GetShortcut("ArchiveShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutMarkAsReadMail, this.GetShortcut("MarkAsReadShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutMarkAsUnreadMail, this.GetShortcut("MarkAsUnreadShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutFlagMail, this.GetShortcut("ToggleFlagShortcut1"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutFlagMail, this.GetShortcut("ToggleFlagShortcut2"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutNextMail, this.GetShortcut("SelectNextItemShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutSelectPreviousEmail, this.GetShortcut("SelectPreviousItemShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutSend, this.GetShortcut("SendMailShortcut1"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutSend, this.GetShortcut("SendMailShortcut2"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutSaveDraft, this.GetShortcut("SaveShortcut"));
		// Invitations reuse both send-mail shortcuts.
		this.AddShortcut(OfficeStrings.OSM_ShortcutSendInvitation, this.GetShortcut("SendMailShortcut1"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutSendInvitation, this.GetShortcut("SendMailShortcut2"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutSaveEvent, this.GetShortcut("SaveEventShortcut1"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutSaveEvent, this.GetShortcut("SaveEventShortcut2"));
		// Discarding changes is listed under the first close-window shortcut.
		this.AddShortcut(OfficeStrings.OSM_ShortcutDiscardChanges, this.GetShortcut("CloseWindowShortcut1"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutCancelChanges, this.GetShortcut("CancelChangesShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutManageEventRecurrence, this.GetShortcut("ShowRecurrenceWindowShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutBold, this.GetShortcut("BoldShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutItalic, this.GetShortcut("ItalicShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutUnderline, this.GetShortcut("UnderlineShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ToggleThreadsShortcut, this.GetShortcut("ThreadsShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutAlignParagraphLeft, this.GetShortcut("AlignParagraphLeftShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutAlignParagraphRight, this.GetShortcut("AlignParagraphRightShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutAlignParagraphCenter, this.GetShortcut("AlignParagraphCenterShortcut"));
		this.AddShortcut(OfficeStrings.OSM_IndentTooltipDescriptionShort, this.GetShortcut("IndentShortcut"));
		this.AddShortcut(OfficeStrings.OSM_OutdentTooltipDescriptionShort, this.GetShortcut("OutdentShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutLeftToRight, this.GetShortcut("LeftToRightShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutRightToLeft, this.GetShortcut("RightToLeftShortcut"));
		this.AddShortcut(OfficeStrings.OSM_InsertHyperlinkToolTipHeader, this.GetShortcut("InsertHyperlinkShortcut"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutHelp, this.GetShortcut("HelpShortcut"));
		this.AddShortcut(OfficeStrings.OSM_MailEditorPasteWithoutFormatting, this.GetShortcut("PasteWithoutFormattingShortcut"));
		// Replace removes every uppercase D anywhere in the text, not just one, and leaves a
		// lowercase d alone. Unlike the plain rows, a missing resource here throws
		// NullReferenceException, because Replace is called on null. The same stripping applies to
		// each view and layout row below that reads a Shortcut1 key.
		this.AddShortcut(OfficeStrings.OSM_ShortcutScheduleViewSetDayView, this.GetShortcut("ScheduleViewSetDayViewShortcut1").Replace("D", string.Empty));
		this.AddShortcut(OfficeStrings.OSM_ShortcutScheduleViewSetWorkWeekView, this.GetShortcut("ScheduleViewSetWorkWeekViewShortcut1").Replace("D", string.Empty));
		this.AddShortcut(OfficeStrings.OSM_ShortcutScheduleViewSetWeekView, this.GetShortcut("ScheduleViewSetWeekViewShortcut1").Replace("D", string.Empty));
		this.AddShortcut(OfficeStrings.OSM_ShortcutScheduleViewSetMonthView, this.GetShortcut("ScheduleViewSetMonthViewShortcut1").Replace("D", string.Empty));
		this.AddShortcut(OfficeStrings.OSM_ShortcutShowMailLayout, this.GetShortcut("ShowMailLayoutShortcut1").Replace("D", string.Empty));
		// The second variant keeps its text as returned, without the D removal.
		this.AddShortcut(OfficeStrings.OSM_ShortcutShowMailLayout, this.GetShortcut("ShowMailLayoutShortcut2"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutShowCalendarLayout, this.GetShortcut("ShowCalendarLayoutShortcut1").Replace("D", string.Empty));
		this.AddShortcut(OfficeStrings.OSM_ShortcutShowCalendarLayout, this.GetShortcut("ShowCalendarLayoutShortcut2"));
		this.AddShortcut(OfficeStrings.OSM_ShortcutShowContactsLayout, this.GetShortcut("ShowContactsLayoutShortcut1").Replace("D", string.Empty));
		this.AddShortcut(OfficeStrings.OSM_ShortcutShowContactsLayout, this.GetShortcut("ShowContactsLayoutShortcut2"));
	}

	/// <summary>
	/// Appends without checking for duplicates and stores a null shortcut as is; each Add raises
	/// the collection's change notification.
	/// </summary>
	private void AddShortcut(string name, string shortcut)
	{
		var item = new ShortcutViewModel { Name = name, Shortcut = shortcut };
		this.Shortcuts.Add(item);
	}
}
