/*
 * Event data that wraps the crystallized dataset state for an invitation update.
 */
using System;
using OfficeSuite.Calendar.Core.Sync.Data;

namespace OfficeSuite.Calendar.Core.EventArguments;

public class UpdateInvitationEventArgs : EventArgs
{
	public DatasetCrystallizedState CrystallizedState { get; set; }
}
