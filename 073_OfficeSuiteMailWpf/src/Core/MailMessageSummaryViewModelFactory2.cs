/*
 * Builds MailMessageSummaryViewModel instances whose folder options and highlight source were
 * fixed when the factory was made. Every view model it creates shares those same two objects.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Utils;
using OfficeSuite.Organizer.Wpf.ViewModels;
using ISupportHighlights = OfficeSuite.Organizer.Wpf.ViewModels.ISupportHighlights;

namespace OfficeSuite.Mail.Wpf.Core;

/// <summary>
/// Unlike MailMessageSummaryViewModelFactory, callers pass only the summary to Create; the other
/// inputs belong to the factory instance.
/// </summary>
public class MailMessageSummaryViewModelFactory2 : IMailMessageSummaryViewModelFactory2
{
	private readonly ILogger logger;
	private readonly IApplication application;
	private readonly IProfileUtils profileUtils;
	private readonly FolderOptions folderOptions;
	private readonly ISupportHighlights highlights;

	public MailMessageSummaryViewModelFactory2(
		ILogger logger,
		IApplication application,
		IProfileUtils profileUtils,
		FolderOptions folderOptions,
		ISupportHighlights highlights )
	{
		this.logger = logger;
		this.application = application;
		this.profileUtils = profileUtils;
		this.folderOptions = folderOptions;
		this.highlights = highlights;
	}

	public MailMessageSummaryViewModel Create( MailMessageSummary mailMessageSummary )
	{
		// The application goes through an as-cast, so a non-mail application reaches the view
		// model as null.
		return new MailMessageSummaryViewModel(
			application as OfficeSuite.Mail.Core.IMailApplication, logger, profileUtils, mailMessageSummary, folderOptions, highlights );
	}
}
