/*
 * Builds the analytics events for the import wizard. Each method returns a new Analytic under the
 * event name "import_wizard", with an "action" label plus the properties for that wizard step.
 */
using OfficeSuite.Organizer.Wpf.Analytics;
using OfficeSuite.Organizer.Wpf.Enums;

namespace OfficeSuite.Organizer.App.ImportWizard.Services
{
    internal class ImportWizardAnalyticsFactory
    {
        /// <summary>
        /// The flag is recorded as 1 or 0 rather than true or false, and the group type by its enum
        /// name.
        /// </summary>
        public Analytic CreateImportWizardStartedAnalytic(ImportGroupType importGroupType, bool isFromRibbon)
        {
            return new Analytic("import_wizard", new (string, object)[]
            {
                ("action", "Import Wizard Started"),
                ("is_from_ribbon", isFromRibbon ? 1 : 0),
                ("import_file_group", importGroupType.ToString())
            });
        }

        public Analytic CreateImportSourceSelectedAnalytic(ImportType importType)
        {
            return new Analytic("import_wizard", new (string, object)[]
            {
                ("action", "Import Source Selected"),
                ("import_file_type", importType.ToString())
            });
        }

        public Analytic CreateImportFinishedSuccessfullyAnalytic(ImportType importType)
        {
            return new Analytic("import_wizard", new (string, object)[]
            {
                ("action", "Import Finished Successfully"),
                ("import_file_type", importType.ToString())
            });
        }

        /// <summary>
        /// The error string is stored as given under "error_code", with no mapping to a numeric
        /// code.
        /// </summary>
        public Analytic CreateImportFailedAnalytic(ImportType importType, string error)
        {
            return new Analytic("import_wizard", new (string, object)[]
            {
                ("action", "Import Failed"),
                ("import_file_type", importType.ToString()),
                ("error_code", error)
            });
        }
    }
}
