/*
 * Event data that wraps a single EventDataset for an invitation cancellation.
 */
using OfficeSuite.Calendar.Storage.Data;
using System;

namespace OfficeSuite.Calendar.Core.EventArguments;

public class CancelInvitationEventArgs : EventArgs
{
	public EventDataset Dataset { get; set; }
}
