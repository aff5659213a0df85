/*
 * Turns a stored mail message into a MailMessageListItemViewModel. Every message gets the logger,
 * application and title display mode held by the factory.
 */
using OfficeSuite.Mail.Common.Contracts;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Wpf.ViewModels.Base;

namespace OfficeSuite.Mail.Wpf.Core;

using OfficeSuite.Framework;

/// <summary>
/// The generic constraint lists exactly the interfaces whose members Create reads, so any entity
/// type that has them can be mapped without conversion.
/// </summary>
public class MailMessageListItemViewModelFactory
{
    private readonly ILogger logger;
    private readonly IMailApplication application;
    private readonly TitleDisplayMode titleDisplayMode;

    public MailMessageListItemViewModelFactory( ILogger logger, IMailApplication application, TitleDisplayMode titleDisplayMode )
    {
        this.logger = logger;
        this.application = application;
        this.titleDisplayMode = titleDisplayMode;
    }

    public MailMessageListItemViewModel Create<T>( T mailMessage )
        where T : IHasFlags,
        IHasUid,
        IHasUtcDeliveryDate,
        IHasSubject,
        IHasFolderId,
        ISupportAttachments,
        IHasSenderCache,
        IHasToCache,
        IHasSize,
        IHasImportance,
        IHasCombinedFlags,
        IHasClientFlags,
        IHasAccount
    {
        // The id is account plus message id narrowed to int, the same key ListDataManagerHelper
        // builds. The flags are passed as three separate values, so the view model can work out
        // the effective state itself.
        return new MailMessageListItemViewModel( logger, application, titleDisplayMode,
            new ListItemId( mailMessage.Account, (int)mailMessage.Id ),
            mailMessage.Subject,
            mailMessage.ToCache,
            mailMessage.SenderCache,
            mailMessage.UtcDeliveryDate,
            mailMessage.HasAttachments,
            mailMessage.Size,
            mailMessage.Importance,
            mailMessage.ModifiedFlagsBits, mailMessage.OriginalFlags, mailMessage.ClientFlags,
            mailMessage.FolderId );
    }
}
