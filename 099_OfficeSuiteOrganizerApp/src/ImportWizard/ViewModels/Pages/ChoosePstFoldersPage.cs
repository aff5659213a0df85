/*
 * Shows the folder tree of the PST or OST file opened on the previous page, read through
 * context.PstImportService, and lets the user tick the folders to import. The tree of
 * PstImportFolderViewModel nodes is built from the file with hidden folders left out. It is
 * wrapped in a data source from the injected factory, and its top node is expanded. Each IsChecked
 * change on any node recomputes a cached flag that enables Next only while at least one folder is
 * ticked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Organizer.App.ImportWizard.Interfaces;
using OfficeSuite.Organizer.App.ImportWizard.ViewModels.Pages.Base;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Import.Pst;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Utils;
using Prism.Commands;

namespace OfficeSuite.Organizer.App.ImportWizard.ViewModels.Pages
{
    internal class ChoosePstFoldersPage : ImportWizardPageViewModel, IDisposable
    {
        private readonly IApplication application;
        /// <summary>
        /// Wraps the top-level folder view models in a tree data source whose Root.Children hold
        /// ViewModelSharpTreeNode wrappers.
        /// </summary>
        private readonly Func<IEnumerable<PstImportFolderViewModel>, ITreeViewDataSource> pstFoldersTreeViewDataSourceFactory;

        private ITreeViewDataSource dataSource;
        /// <summary>
        /// Cached result for NextCommandCanExecute, refreshed on each IsChecked change.
        /// </summary>
        private bool nextCommandCanExecute;

        #region Constructor

        public ChoosePstFoldersPage(IWizardPageRouter<ImportWizardPage> router, ImportWizardContext context,
            ILogger logger, IExceptionHelper exceptionHelper, IApplication application, ILocalizationService localization,
            IDispatcher dispatcher, IImportWizardAnalyticsService analyticsService,
            Func<IEnumerable<PstImportFolderViewModel>, ITreeViewDataSource> pstFoldersTreeViewDataSourceFactory)
            : base(router, context, logger, localization, dispatcher)
        {
            this.application = application;
            this.pstFoldersTreeViewDataSourceFactory = pstFoldersTreeViewDataSourceFactory;
        }

        #endregion

        #region INotifyPropertyChanged

        public ITreeViewDataSource DataSource
        {
            get => this.dataSource;
            set => this.SetProperty(ref this.dataSource, value);
        }

        #endregion

        #region IImportWizardPage

        protected internal override Task PageShownAsync(ImportWizardContext context)
        {
            try
            {
                // Any exception while building the tree is logged and the page is still shown,
                // with nextCommandCanExecute left at its last value.
                var pstFolder = context.PstImportService.GetFolders();

                var pstFolderViewModel = this.BuildFolderTree(pstFolder);
                this.DataSource = this.pstFoldersTreeViewDataSourceFactory(new[] {pstFolderViewModel});
                // The factory receives a single root, so the first child of Root is that root's
                // node; expanding it shows the top level of folders.
                this.DataSource.Root.Children.Cast<ViewModelSharpTreeNode<PstImportFolderViewModel>>().First().IsExpanded = true;

                // Subscribing comes after DataSource is set because the handler reads DataSource.
                // Every node is hooked because a tick change on any of them can change the result.
                this.SubscribeToPropertyChangedRecursive(pstFolderViewModel);

                // Sets the starting state. All folders start ticked, so Next begins enabled once
                // the tree is built.
                this.RecalculateNextCommandCanExecuteChanged();
            }
            catch (Exception e)
            {
                this.logger.LogError(e);
            }

            return base.PageShownAsync(context);
        }

        private void SubscribeToPropertyChangedRecursive(PstImportFolderViewModel folderViewModel)
        {
            folderViewModel.PropertyChanged += this.PstImportFolderViewModel_PropertyChanged;

            foreach (PstImportFolderViewModel child in folderViewModel.Children)
            {
                this.SubscribeToPropertyChangedRecursive(child);
            }
        }

        private void PstImportFolderViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PstImportFolderViewModel.IsChecked))
            {
                this.RecalculateNextCommandCanExecuteChanged();
            }
        }

        private void RecalculateNextCommandCanExecuteChanged()
        {
            // True if any top-level node or any of its descendants is ticked. Example: an unticked
            // top folder with one ticked grandchild still enables Next.
            this.nextCommandCanExecute = this.DataSource.Root.Children
                                                 .Cast<ViewModelSharpTreeNode<PstImportFolderViewModel>>()
                                                 .Any(x => x.ViewModel.HasCheckedChildrenRecursive());

            // Makes the command re-query NextCommandCanExecute, which returns the flag just set.
            this.NextCommand.RaiseCanExecuteChanged();
        }

        private PstImportFolderViewModel BuildFolderTree(IPstImportFolder folder)
        {
            // Hidden subfolders are dropped together with their descendants, but the folder passed
            // in is always wrapped, hidden or not.
            PstImportFolderViewModel parentFolderViewModel = new PstImportFolderViewModel(folder);
            var subfolders = folder.GetSubfolders();

            foreach (IPstImportFolder subfolder in subfolders)
            {
                if (!subfolder.IsHidden)
                {
                    parentFolderViewModel.Children.Add(this.BuildFolderTree(subfolder));
                }
            }

            return parentFolderViewModel;
        }

        protected override Task<bool> OnTransitioningToNextPageAsync(ImportWizardContext context)
        {
            // Nothing more is needed here, because each ticked state was already written to its
            // folder's Import flag by the view models.
            return Task.FromResult(true);
        }

        #endregion

        #region IWizardPage

        protected override bool NextCommandCanExecute()
        {
            return this.nextCommandCanExecute;
        }

        #endregion

        #region IDisposable

        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                this.disposedValue = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(disposing: true);
        }

        #endregion
    }
}
