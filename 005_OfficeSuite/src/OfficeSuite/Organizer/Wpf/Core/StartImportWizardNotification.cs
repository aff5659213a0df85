using OfficeSuite.Organizer.Wpf.Enums;

namespace OfficeSuite.Organizer.Wpf.Core
{
    /// <summary>
    /// Carries the chosen ImportGroupType, fixed at construction, to whatever starts the import
    /// wizard.
    /// </summary>
    public class StartImportWizardNotification
    {
        public StartImportWizardNotification(ImportGroupType importGroupType)
        {
            ImportGroupType = importGroupType;
        }

        public ImportGroupType ImportGroupType { get; }
    }
}
