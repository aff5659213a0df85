/*
 * Splits four workers into worker 0 for Main and Exclusive, worker 1 sharing Upload and Download,
 * and workers 2 and 3 for ModifyIndex; stopping decisions come from
 * TwoModifyCommandSpoolWorkerBehavior.
 */
namespace OfficeSuite.Mail.Core.Imap.ImapSpoolWorkersBehavior;

using OfficeSuite.Framework;

class FourSpoolWorkersBehavior : TwoModifyCommandSpoolWorkerBehavior, IImapSpoolWorkersBehavior
{
    private readonly ILogger logger;

    public FourSpoolWorkersBehavior(ILogger logger, IReadOnlyList<IImapSpoolWorker> spoolWorkers)
        : base(spoolWorkers)
    {
        // Overwrites SupportedCommands on the workers passed in; the list needs at least four
        // entries.
        spoolWorkers[0].SupportedCommands = new HashSet<ImapCommandTypes>
        {
            ImapCommandTypes.Main,
            ImapCommandTypes.Exclusive,
        };
        spoolWorkers[1].SupportedCommands = new HashSet<ImapCommandTypes>
        {
            ImapCommandTypes.Upload,
            ImapCommandTypes.Download,
        };
        spoolWorkers[2].SupportedCommands = new HashSet<ImapCommandTypes>
                { ImapCommandTypes.ModifyIndex, };
        spoolWorkers[3].SupportedCommands = new HashSet<ImapCommandTypes>
                { ImapCommandTypes.ModifyIndex, };

        this.logger = logger;
    }
}
