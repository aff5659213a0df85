/*
 * Splits five workers into worker 0 for Main and Exclusive, worker 1 for Upload, worker 2 for
 * Download, and workers 3 and 4 for ModifyIndex; stopping decisions come from
 * TwoModifyCommandSpoolWorkerBehavior.
 */
namespace OfficeSuite.Mail.Core.Imap.ImapSpoolWorkersBehavior;

using OfficeSuite.Framework;

class FiveSpoolWorkersBehavior : TwoModifyCommandSpoolWorkerBehavior, IImapSpoolWorkersBehavior
{
    private readonly ILogger logger;

    public FiveSpoolWorkersBehavior(ILogger logger, IReadOnlyList<IImapSpoolWorker> spoolWorkers)
        : base(spoolWorkers)
    {
        // Overwrites SupportedCommands on the workers passed in; the list needs at least five
        // entries, or the indexing throws.
        spoolWorkers[0].SupportedCommands = new HashSet<ImapCommandTypes>
        {
            ImapCommandTypes.Main,
            ImapCommandTypes.Exclusive,
        };
        spoolWorkers[1].SupportedCommands = new HashSet<ImapCommandTypes>
                { ImapCommandTypes.Upload, };
        spoolWorkers[2].SupportedCommands = new HashSet<ImapCommandTypes>
                { ImapCommandTypes.Download, };
        spoolWorkers[3].SupportedCommands = new HashSet<ImapCommandTypes>
                { ImapCommandTypes.ModifyIndex, };
        spoolWorkers[4].SupportedCommands = new HashSet<ImapCommandTypes>
                { ImapCommandTypes.ModifyIndex, };

        this.logger = logger;
    }
}
