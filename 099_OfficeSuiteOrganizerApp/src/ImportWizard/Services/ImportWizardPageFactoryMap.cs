/*
 * Maps each import wizard page to a factory that builds its page view model from the shared
 * ImportWizardContext. The wizard framework asks TryGetPageFactory for the page it is about to
 * show. Five pages are registered. Any other page, such as None, gets false and a null factory.
 * Each lookup returns the same delegate, so the factory passed in controls whether a page instance
 * is new or reused.
 */
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Framework.Wpf.Wizard.Services;
using OfficeSuite.Organizer.App.ImportWizard.ViewModels.Pages;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.App.ImportWizard.Services;

internal class ImportWizardPageFactoryMap : IWizardPageFactoryMap<ImportWizardPage, ImportWizardContext>
{
    private readonly Dictionary<ImportWizardPage, Func<ImportWizardContext, WizardPage<ImportWizardPage, ImportWizardContext>>> pageFactoryMap;

    public ImportWizardPageFactoryMap(
        Func<ImportWizardContext, ChooseImportSourcePage> chooseImportSourcePageViewModelFactory,
        Func<ImportWizardContext, SelectAddressBookPage> selectAddressBookPageViewModelFactory,
        Func<ImportWizardContext, SelectCalendarPage> selectCalendarPageViewModelFactory,
        Func<ImportWizardContext, ChoosePstFoldersPage> choosePstFoldersPageViewModelFactory,
        Func<ImportWizardContext, SelectTargetFolderForPstImportPage> selectTargetFolderForPstImportPageViewModelFactory)
    {
        // The concrete page factories fit the WizardPage-typed map because Func's result type is
        // covariant. The indexer initialiser overwrites a repeated key instead of throwing.
        this.pageFactoryMap = new Dictionary<ImportWizardPage, Func<ImportWizardContext, WizardPage<ImportWizardPage, ImportWizardContext>>>
        {
            [ImportWizardPage.ChooseImportSource] = chooseImportSourcePageViewModelFactory,
            [ImportWizardPage.SelectAddressBook] = selectAddressBookPageViewModelFactory,
            [ImportWizardPage.SelectCalendar] = selectCalendarPageViewModelFactory,
            [ImportWizardPage.ChoosePstFolders] = choosePstFoldersPageViewModelFactory,
            [ImportWizardPage.SelectTargetFolderForPstImport] = selectTargetFolderForPstImportPageViewModelFactory
        };
    }

    public bool TryGetPageFactory(ImportWizardPage page, out Func<ImportWizardContext, WizardPage<ImportWizardPage, ImportWizardContext>> pageFactory)
    {
        return this.pageFactoryMap.TryGetValue(page, out pageFactory);
    }
}
