/*
 * Supplies wizard pages by key. Each page is created once through its registered factory with the
 * given context and cached for later requests. ClearPageCache disposes the disposable pages and
 * empties the cache.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;

namespace OfficeSuite.Framework.Wpf.Wizard.Services;

internal class WizardPageProvider<TPage, TWizardContext> : IWizardPageProvider<TPage, TWizardContext>
    where TPage : Enum
{
    private readonly IWizardPageFactoryMap<TPage, TWizardContext> pageFactoryMap;

    private Dictionary<TPage, WizardPage<TPage, TWizardContext>> pageMap = new();

    public WizardPageProvider(IWizardPageFactoryMap<TPage, TWizardContext> pageFactoryMap)
    {
        this.pageFactoryMap = pageFactoryMap ?? throw new ArgumentNullException(nameof(pageFactoryMap));
    }

    public WizardPage<TPage, TWizardContext> GetPage(TPage page, TWizardContext context)
    {
        // A cached page is returned even when a different context is passed, because the context
        // is used only at creation.
        if (!this.pageMap.TryGetValue(page, out var wizardPage))
        {
            wizardPage = this.CreateInstance(page, context);
            this.pageMap[page] = wizardPage;
        }

        return wizardPage;
    }

    public void ClearPageCache()
    {
        foreach (var (_, wizardPage) in this.pageMap)
        {
            if (wizardPage is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }

        // Cleared pages are rebuilt by their factories on the next GetPage call.
        this.pageMap.Clear();
    }

    private WizardPage<TPage, TWizardContext> CreateInstance(TPage page, TWizardContext context)
    {
        if (!this.pageFactoryMap.TryGetPageFactory(page, out var factory))
        {
            // A page with no registered factory fails here instead of yielding null.
            throw new InvalidOperationException($"There was no registered factory for page {page}");
        }

        return factory(context);
    }
}
