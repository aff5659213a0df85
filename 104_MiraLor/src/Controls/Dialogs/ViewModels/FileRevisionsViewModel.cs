using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices.Results;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using Prism.Commands;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.Controls.Dialogs.ViewModels
{
    /// <summary>
    /// The version history of a drive file: lists its versions, newest first, and closes with the
    /// version the user opens. One load runs at a time; a new one cancels the one before.
    /// </summary>
    public class FileRevisionsViewModel : DialogAware
    {
        private const int PageSize = 50;

        protected readonly IBrivoVia brivoVia;
        protected readonly ObservableCollection<FileRevisionViewModel> revisionsList = new ObservableCollection<FileRevisionViewModel>();
        protected readonly ICollectionView revisionsView;
        protected ImageSource fileIcon;

        private CancellationTokenSource currentOperation;
        private string fileName;
        private bool hasError;
        private bool isBusy;

        public FileRevisionsViewModel(IBrivoVia brivoVia)
        {
            this.brivoVia = brivoVia;
            revisionsView = CollectionViewSource.GetDefaultView(revisionsList);
            revisionsView.SortDescriptions.Add(new SortDescription(nameof(FileRevisionViewModel.Index), ListSortDirection.Descending));
            OpenVersionCommand = new DelegateCommand<FileRevisionViewModel>(OpenVersion);
            CloseCommand = new DelegateCommand(() => RaiseRequestClose());
        }

        public ICollectionView Revisions => revisionsView;

        public string FileName
        {
            get => fileName;
            protected set => SetProperty(ref fileName, value);
        }

        public bool HasError
        {
            get => hasError;
            protected set => SetProperty(ref hasError, value);
        }

        public bool IsBusy
        {
            get => isBusy;
            private set => SetProperty(ref isBusy, value);
        }

        public ICommand OpenVersionCommand { get; }

        public ICommand CloseCommand { get; }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters is VersionHistoryParameters history)
            {
                FileName = history.FileName;
                LoadFileRevisions(history.Account, history.Token, history.FileKey);
            }
        }

        public override void OnDialogClosed()
        {
            currentOperation?.Cancel();
        }

        protected async void LoadFileRevisions(string account, string token, string fileKey)
        {
            var cts = BeginOperation();
            try
            {
                revisionsList.Clear();
                await LoadFileRevisionsCore(account, token, new FileId { Account = account, Key = fileKey }, cts.Token);
                revisionsView.MoveCurrentToFirst();
                HasError = false;
            }
            catch (OperationCanceledException)
            {
            }
            catch
            {
                HasError = true;
            }
            finally
            {
                EndOperation(cts);
            }
        }

        /// <summary>
        /// Reads every page of the file's versions; the server lists them oldest first, so a
        /// version's index is its place in that order.
        /// </summary>
        protected async Task LoadFileRevisionsCore(string account, string token, FileId fileId, CancellationToken ct)
        {
            var versions = new List<FileVersion>();
            string cursor = null;
            Pager<FileVersion> page;
            do
            {
                page = await brivoVia.ListRevisions(account, token, fileId, new ListOptions { Size = PageSize, Cursor = cursor }, ct);
                versions.AddRange(page.Items ?? Enumerable.Empty<FileVersion>());
                cursor = page.Cursor;
            }
            while (!page.IsLastPageReached() && !string.IsNullOrEmpty(cursor));

            ct.ThrowIfCancellationRequested();
            var icon = GetFileIcon();
            for (int i = 0; i < versions.Count; i++)
            {
                revisionsList.Add(new FileRevisionViewModel(versions[i], i, icon));
            }
        }

        protected virtual ImageSource GetFileIcon()
        {
            return fileIcon;
        }

        /// <summary>
        /// Cancels the operation before and marks the dialog busy until EndOperation gets this one.
        /// </summary>
        protected CancellationTokenSource BeginOperation()
        {
            currentOperation?.Cancel();
            currentOperation = new CancellationTokenSource();
            IsBusy = true;
            return currentOperation;
        }

        protected void EndOperation(CancellationTokenSource cts)
        {
            if (ReferenceEquals(currentOperation, cts))
            {
                currentOperation = null;
                IsBusy = false;
            }

            cts.Dispose();
        }

        private void OpenVersion(FileRevisionViewModel version)
        {
            if (version != null)
            {
                RaiseRequestClose(new VersionHistoryResult(version.Id, version.Index));
            }
        }
    }
}
