/*
 * Raises ProgressChanged with a Progress value for subscribers.
 */
using System;

namespace OfficeSuite.Organizer.Core.Tasks
{
    public interface IProgressReportObservable
    {
        event EventHandler<Progress> ProgressChanged;
    }
}
