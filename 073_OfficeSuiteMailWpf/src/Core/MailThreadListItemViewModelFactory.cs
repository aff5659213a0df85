/*
 * Builds a thread view model from an id and its messages. It passes along the logger, title
 * display mode and message comparer set when the factory was made.
 */
using System.Collections.Generic;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Framework;

namespace OfficeSuite.Mail.Wpf.Core;

public class MailThreadListItemViewModelFactory
{
    private readonly ILogger logger;
    private readonly IMailApplication application;
    private readonly TitleDisplayMode titleDisplayMode;
    private readonly IComparer<MailMessageListItemViewModel> messageComparer;

    public MailThreadListItemViewModelFactory( ILogger logger, IMailApplication application, TitleDisplayMode titleDisplayMode, IComparer<MailMessageListItemViewModel> comparer )
    {
        this.logger = logger;
        this.titleDisplayMode = titleDisplayMode;
        messageComparer = comparer;
        this.application = application;
    }

    public MailThreadListItemViewModel Create( ListItemId listItemId, IEnumerable<MailMessageListItemViewModel> dependencyMessages )
    {
        // The comparer given at construction goes to every thread, so all threads from one factory
        // order their messages the same way.
        return new MailThreadListItemViewModel( logger, titleDisplayMode, listItemId, dependencyMessages, messageComparer );
    }
}
