/*
 * Flags that record auto-configuration outcomes for analytics. Each member is its own bit, so
 * outcomes combine; for example, Started | Cancelled equals 3.
 */
using System;

namespace OfficeSuite.Organizer.App.Wizard;

[Flags]
public enum AutoConfigurationAnalytics
{
	None                      = 0,
	Started                   = 1 << 0,
	Cancelled                 = 1 << 1,
	FailedToExecute           = 1 << 2,
	FailedToFindRecords       = 1 << 3,
	FoundConnectableRecords   = 1 << 4,
	FoundAuthenticableRecords = 1 << 5
}
