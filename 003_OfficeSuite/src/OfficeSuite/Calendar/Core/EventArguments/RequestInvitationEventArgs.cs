/*
 * Event data that wraps a single EventDataset for an invitation request.
 */
using OfficeSuite.Calendar.Storage.Data;
using System;

namespace OfficeSuite.Calendar.Core.EventArguments;

public class RequestInvitationEventArgs : EventArgs
{
	public EventDataset Dataset { get; set; }
}
