/*
 * Returns the WizardPage for a page value and context; ClearPageCache empties the cached pages.
 */
using OfficeSuite.Framework.Wpf.Wizard.Services;

namespace OfficeSuite.Framework.Wpf.Wizard.Interfaces;

public interface IWizardPageProvider<TPage, TWizardContext>
    where TPage: System.Enum
{
    WizardPage<TPage, TWizardContext> GetPage(TPage page, TWizardContext context);
    void ClearPageCache();
}
