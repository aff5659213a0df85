/*
 * Looks up the factory that builds a page's WizardPage from the wizard context; returns false when
 * no factory is mapped.
 */
using System;
using OfficeSuite.Framework.Wpf.Wizard.Services;

namespace OfficeSuite.Framework.Wpf.Wizard.Interfaces;

public interface IWizardPageFactoryMap<TPage, TWizardContext>
    where TPage : Enum
{
    bool TryGetPageFactory(TPage page, out Func<TWizardContext, WizardPage<TPage, TWizardContext>> pageFactory);
}
