/*
 * Empty event argument type, so subscribers learn only that the event fired.
 */
using System;

namespace OfficeSuite.Organizer.App.ImportWizard.Data;

public class ImportWizardCompletedEventArgs : EventArgs
{
}
