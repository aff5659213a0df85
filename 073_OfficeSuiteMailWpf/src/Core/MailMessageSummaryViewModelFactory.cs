/*
 * Creates MailMessageSummaryViewModel instances for one summary or for a sequence of them. Each
 * one gets the given folder options and no highlight source.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Utils;

using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Mail.Wpf.Core;

public class MailMessageSummaryViewModelFactory : IMailMessageSummaryViewModelFactory
{
	private readonly ILogger logger;
	private readonly IApplication application;
	private readonly IProfileUtils profileUtils;

	public MailMessageSummaryViewModelFactory( ILogger logger, IApplication application, IProfileUtils profileUtils )
	{
		this.logger = logger;
		this.application = application;
		this.profileUtils = profileUtils;
	}

	public MailMessageSummaryViewModel[] Create( FolderOptions folderOptions, IEnumerable<IMailMessageSummaryLight> mailMessageSummary )
	{
		// The application is passed with an as-cast, so one that is not an IMailApplication
		// arrives as null. ToArray builds every view model right away instead of deferring.
		return mailMessageSummary.Select( ( IMailMessageSummaryLight msg ) => new MailMessageSummaryViewModel( application as OfficeSuite.Mail.Core.IMailApplication,
			logger, profileUtils, msg, folderOptions, null ) ).ToArray();
	}

	public MailMessageSummaryViewModel Create( FolderOptions folderOptions, IMailMessageSummaryLight mailMessageSummary )
	{
		// Passes null for the last argument, the slot where MailMessageSummaryViewModelFactory2
		// supplies its highlights.
		return new MailMessageSummaryViewModel( application as OfficeSuite.Mail.Core.IMailApplication, logger, profileUtils, mailMessageSummary, folderOptions, null );
	}
}
