/*
 * Sends import wizard analytics events and reports success as a bool instead of throwing. Each
 * TrySend method asks the factory for an Analytic and passes it to SendAnalytic, which forwards
 * its name and parameters to the tracker. SendAnalytic swallows its own errors, so a TrySend
 * method returns false only when creating the analytic throws. Tracker failures still report true.
 */
using MiraLor.Utils.Analytics;
using OfficeSuite.Organizer.App.ImportWizard.Interfaces;
using OfficeSuite.Organizer.Wpf.Analytics;
using OfficeSuite.Organizer.Wpf.Enums;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.App.ImportWizard.Services;

internal class ImportWizardAnalyticsService(IAnalyticsTracker analyticsTracker) : IImportWizardAnalyticsService
{
    private readonly IAnalyticsTracker analyticsTracker = analyticsTracker;
    /// <summary>
    /// A single factory instance serves every event this service sends.
    /// </summary>
    private readonly ImportWizardAnalyticsFactory analyticsFactory = new();

    public bool TrySendWizardStartedAnalytics(ImportGroupType importGroupType)
    {
        bool success = true;
        try
        {
            // Every group except the calendar and contacts files counts as a mail import.
            bool mailImportSelected = importGroupType is not (ImportGroupType.CalendarFiles or ImportGroupType.ContactsFiles);
            Analytic analytic = this.analyticsFactory.CreateImportWizardStartedAnalytic(importGroupType, mailImportSelected);
            this.SendAnalytic(analytic);
        }
        catch
        {
            success = false;
        }

        return success;
    }

    public bool TrySendImportSourceSelectedAnalytics(ImportType importType)
    {
        bool success = true;
        try
        {
            Analytic analytic = this.analyticsFactory.CreateImportSourceSelectedAnalytic(importType);
            this.SendAnalytic(analytic);
        }
        catch
        {
            success = false;
        }

        return success;
    }

    public bool TrySendWizardFinishedSuccessfullyAnalytics(ImportType importType)
    {
        bool success = true;
        try
        {
            Analytic analytic = this.analyticsFactory.CreateImportFinishedSuccessfullyAnalytic(importType);
            this.SendAnalytic(analytic);
        }
        catch
        {
            success = false;
        }

        return success;
    }

    public bool TrySendWizardFailedAnalytics(ImportType importType, string error)
    {
        bool success = true;
        // Error text is capped at 200 characters before it is sent. For example, a 350-character
        // message keeps only its first 200. The check runs outside the try, so error must be
        // non-null.
        if (error.Length > 200)
        {
            error = error.Substring(0, 200);
        }

        try
        {
            Analytic analytic = this.analyticsFactory.CreateImportFailedAnalytic(importType, error);
            this.SendAnalytic(analytic);
        }
        catch
        {
            success = false;
        }

        return success;
    }

    private void SendAnalytic(Analytic analytic)
    {
        try
        {
            // EventParameters must be a Dictionary<string, object>. Any other type makes this cast
            // throw, which the catch below absorbs.
            this.analyticsTracker.TrackEvent(analytic.EventName, (Dictionary<string, object>)analytic.EventParameters);
        }
        catch
        {
            // Analytics failures should not affect wizard flow.
        }
    }
}
