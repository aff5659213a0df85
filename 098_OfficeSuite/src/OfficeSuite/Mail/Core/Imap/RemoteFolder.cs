/*
 * Extends MailKit's ImapFolder to record which kinds of server changes happen while the folder is
 * open. Opening subscribes handlers for expunge, flag and count events that set bits in
 * Operations. Closing removes those handlers and marks the stored count as unknown. Both Open
 * overloads go through OpenInternal, which skips folders flagged NonExistent or NoSelect, logs
 * command failures instead of throwing, and clears Operations and InitialSynchronizationCompleted
 * after every attempt.
 */
using MailKit;
using MailKit.Net.Imap;
using OfficeSuite.Framework;

namespace OfficeSuite.Mail.Core.Imap;

internal class RemoteFolder : ImapFolder, IRemoteFolder
{
	private readonly ILogger logger;
	/// <summary>
	/// Message count last seen, used to tell growth from shrinkage; set to -1 when the folder
	/// closes.
	/// </summary>
	private int count;

	public RemoteFolder(ILogger logger, ImapFolderConstructorArgs args) : base(args)
	{
		this.logger = logger;
		Opened += RemoteFolder_Opened;
		Closed += RemoteFolder_Closed;
	}

	private void RemoteFolder_Opened(object sender, EventArgs e)
	{
		Subscribe();
	}

	private void RemoteFolder_Closed(object sender, EventArgs e)
	{
		count = -1;
		Unsubscribe();
	}

	public bool InitialSynchronizationCompleted { get; set; }

	public FolderPendingOperations Operations { get; set; }

	/// <summary>
	/// ImapCommandException from closing is logged as a warning and not rethrown.
	/// </summary>
	public override void Close(bool expunge = false, CancellationToken cancellationToken = default)
	{
		try
		{
			base.Close(expunge, cancellationToken);
		}
		catch (ImapCommandException ex)
		{
			logger.LogWarn($"remoteFolder.Close:{ex.Message}");
		}
	}

	public override FolderAccess Open(FolderAccess access, CancellationToken cancellationToken = default)
	{
		return OpenInternal(() => base.Open(access, cancellationToken));
	}

	public override FolderAccess Open(FolderAccess access, uint uidValidity, ulong highestModSeq, IList<UniqueId> uids, CancellationToken cancellationToken = default)
	{
		return OpenInternal(() => base.Open(access, uidValidity, highestModSeq, uids, cancellationToken));
	}

	private FolderAccess OpenInternal(Func<FolderAccess> openAction)
	{
		// If opening is skipped or fails, the current Access is returned unchanged.
		var appliedAccess = Access;

		try
		{
			if (!Attributes.HasFlag(FolderAttributes.NonExistent) && !Attributes.HasFlag(FolderAttributes.NoSelect))
			{
				appliedAccess = openAction.Invoke();
				count = Count;
			}
			else
			{
				// Opening such a folder would throw an ImapCommandException, so it is skipped.
				logger.LogWarn($"remoteFolder.Open: Skipped opening of folder '{FullName}' because of NonExistent or NoSelect flags.");
			}
		}
		catch (CommandException ex)
		{
			logger.LogWarn($"remoteFolder.Open: Could not open folder '{FullName}'. Reason: {ex.Message}.");
		}
		finally
		{
			ResetState();
		}

		return appliedAccess;
	}

	private void RemoteFolder_CountChanged(object? sender, EventArgs e)
	{
		// Only growth flags new messages: with count 10, a change to 12 sets Messages and stores
		// 12, while a later drop to 11 just stores 11.
		if (Count > count)
		{
			Operations |= FolderPendingOperations.Messages;
		}

		count = Count;
	}

	private void RemoteFolder_MessageFlagsChanged(object? sender, MessageFlagsChangedEventArgs e)
	{
		Operations |= FolderPendingOperations.Flags;
	}

	private void RemoteFolder_MessageExpunged(object? sender, MessageEventArgs e)
	{
		Operations |= FolderPendingOperations.Expunge;
	}

	private void Subscribe()
	{
		// Removing first keeps a reopen from attaching each handler twice.
		Unsubscribe();
		MessageExpunged += RemoteFolder_MessageExpunged;
		MessageFlagsChanged += RemoteFolder_MessageFlagsChanged;
		CountChanged += RemoteFolder_CountChanged;
	}

	private void Unsubscribe()
	{
		MessageExpunged -= RemoteFolder_MessageExpunged;
		MessageFlagsChanged -= RemoteFolder_MessageFlagsChanged;
		CountChanged -= RemoteFolder_CountChanged;
	}

	private void ResetState()
	{
		InitialSynchronizationCompleted = false;
		Operations = FolderPendingOperations.None;
	}
}
