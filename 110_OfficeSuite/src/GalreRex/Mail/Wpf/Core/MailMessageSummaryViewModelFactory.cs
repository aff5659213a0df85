/*
 * Turns light message summaries into view models for the message list, deciding once per folder
 * whether titles show the sender or the recipients.
 */
using System.Collections.Generic;
using System.Linq;
using GalreRex.Mail.Common.Enums;
using GalreRex.Framework;
using MiraLor.Localization;
using GalreRex.Mail.Core;
using GalreRex.Mail.Storage.Entities;
using GalreRex.Mail.Wpf.Utils;
using GalreRex.Mail.Wpf.ViewModels;

namespace GalreRex.Mail.Wpf.Core
{
    public class MailMessageSummaryViewModelFactory : IMailMessageSummaryViewModelFactory
    {
        private readonly ILogger logger;
        private readonly IProfileUtils profileUtils;
        private readonly ILocalization localization;

        public MailMessageSummaryViewModelFactory(ILogger logger, IProfileUtils profileUtils, ILocalization localization)
        {
            this.logger = logger;
            this.profileUtils = profileUtils;
            this.localization = localization;
        }

        /// <summary>
        /// Every view model shares the same account, services, search options and title option.
        /// With a null cacheFolder, the folder flags and attributes are passed as null and titles
        /// show the sender. ToArray materializes the result as one view model per summary, in input
        /// order.
        /// </summary>
        public MailMessageSummaryViewModel[] Create(IMailAccount mailAccount, 
            IEnumerable<IMailMessageSummaryLight> mailMessageSummary, SearchOptions searchOptions, Folder cacheFolder)
        {
            var titleViewOption = CalculateTitleViewOptions(cacheFolder);
            var result = mailMessageSummary.Select(msg => 
                new MailMessageSummaryViewModel(mailAccount, logger, profileUtils, 
                                                msg, titleViewOption, 
                                                cacheFolder?.FolderFlags,cacheFolder?.FolderAttributes,
                                                localization, searchOptions))
                .ToArray();
            return result;
        }

        /// <summary>
        /// Returns Recipients for folders whose attributes include Sent or Drafts, or whose flags
        /// include Drafts, and Sender otherwise, including for a null folder. For example, a folder
        /// with only the Sent attribute gives Recipients.
        /// </summary>
        public static TitleViewOption CalculateTitleViewOptions(Folder cacheFolder)
        {
            var titleViewOption = TitleViewOption.Sender;

            if (cacheFolder != null)
            {
                if (cacheFolder.FolderAttributes.HasFlag(MailFolderAttributes.Sent) ||
                    cacheFolder.FolderAttributes.HasFlag(MailFolderAttributes.Drafts) ||
                    cacheFolder.FolderFlags.HasFlag(FolderFlags.Drafts))
                {
                    titleViewOption = TitleViewOption.Recipients;
                }
            }
            return titleViewOption;
        }
    }
}
