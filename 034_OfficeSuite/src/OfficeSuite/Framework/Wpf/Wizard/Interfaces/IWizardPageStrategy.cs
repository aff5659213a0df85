/*
 * Navigation rules for a wizard: the next and previous page from the current page and context,
 * whether finishing is allowed, and which page is last.
 */
using System;

namespace OfficeSuite.Framework.Wpf.Wizard.Interfaces;

public interface IWizardPageStrategy<TPage, TWizardContext>   
    where TPage: Enum
{
    TPage GetNextPage(TPage current, TWizardContext context);
    TPage GetPreviousPage(TPage current, TWizardContext context);
    bool CanFinish(TPage current, TWizardContext context);
    bool IsLastPage(TPage current);
}
