/*
 * Reports import wizard milestones to analytics: the start for an import group, then the source
 * choice, success or failure for an import type. Each Try method returns a bool.
 */
using OfficeSuite.Organizer.Wpf.Enums;

namespace OfficeSuite.Organizer.App.ImportWizard.Interfaces
{
    public interface IImportWizardAnalyticsService
    {
        bool TrySendWizardStartedAnalytics(ImportGroupType importGroupType);
        bool TrySendImportSourceSelectedAnalytics(ImportType importType);
        bool TrySendWizardFinishedSuccessfullyAnalytics(ImportType importType);
        /// <summary>
        /// A failure report also carries an error text.
        /// </summary>
        bool TrySendWizardFailedAnalytics(ImportType importType, string error);
    }
}
