/*
 * Builds the two lists shown on the document info page: general properties and restrictions.
 * Loading runs from the constructor and again on every DocumentInfoChangedEvent, until Dispose
 * unsubscribes. Each load gathers the location and the authors, lets the active document add its
 * own items, then splits the combined list at the first header item.
 */
using MiraLor;
using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow.Info;
using MiraLor.BrivoVia;
using MiraLor.OfficeSuiteUrl;
using MiraLor.PubSubEvents;
using PDFCommon;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace PDFEditorApp.ViewModels
{
    public class DocumentPropertiesViewModel : BindableBase, IDisposable
    {
        #region Construction and initialization
        private LocationViewModel location;
        private readonly IOfficeSuiteUrlBuilder urlBuilder;
        private readonly IEventAggregator messenger;
        private bool disposed;

        public DocumentPropertiesViewModel(IOfficeSuiteUrlBuilder urlBuilder, IEventAggregator messenger)
        {
            this.urlBuilder = urlBuilder;
            this.messenger = messenger;
            messenger.GetEvent<DocumentInfoChangedEvent>().Subscribe(ReloadProperties);
            LoadProperties();
        }
        #endregion

        #region Public properties
        public List<FileMenuInfoPropertyViewModel> Properties { get; private set; }

        public List<FileMenuInfoPropertyViewModel> Restrictions { get; private set; }
        #endregion

        #region IDisposable members
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Calls to Dispose after the first do nothing.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                messenger?.GetEvent<DocumentInfoChangedEvent>().Unsubscribe(ReloadProperties);
            }

            disposed = true;
        }
        #endregion

        private void ReloadProperties(AuthorsViewModel authors)
        {
            LoadProperties();
        }

        private async void LoadProperties()
        {
            var props = new BindingList<FileMenuInfoPropertyViewModel>();

            GetAuthors();

            // GetAuthors runs before the await, so the authors are read from the document as it is
            // when loading starts.
            await GetLocationProperty();

            // If the lookup fails, location keeps its value from an earlier load, because the
            // catch leaves the field unchanged.
            if (!(location is null))
            {
                props.Add(location);
            }

            if (!(authors is null))
            {
                props.Add(authors);
            }

            PDFCommon.PDFApplication.ActivePdfDocumentViewModel.LoadDocumentProperties(props);

            // Items before the header become Properties and items after it become Restrictions;
            // the header itself goes into neither. For example, six items with the header at index
            // 3 give three properties and two restrictions.
            var propsSeparator = props.FirstOrDefault(i => i is MiraLor.FileMenuInfoHeaderItem);
            var separatorIdx = props.IndexOf(propsSeparator);
            Properties = props.ToList().GetRange(0, separatorIdx);
            Restrictions = props.ToList().GetRange(separatorIdx + 1, props.Count - separatorIdx - 1);

            RaisePropertyChanged(nameof(Properties));
            RaisePropertyChanged(nameof(Restrictions));
        }

        private async Task GetLocationProperty()
        {
            try
            {
                // Any failure is swallowed, so a missing location only drops that row.
                location = await new FileLocationFactory(new BrivoViaUserDataLoader(BrivoVia.Instance), urlBuilder, BrivoVia.Instance)
                    .GetLocationProperty();
            }
            catch
            {
                // no loc available
            }
        }

        private void GetAuthors()
        {
            // Authors are joined with semicolons, so authors X and Y become the single value
            // "X;Y".
            var cr = string.Join(";", PDFApplication.ActivePdfDocumentViewModel.DocumentAuthors);
            authors = PDFApplication.ActivePdfDocumentViewModel.CreateEditableOrNoneditableProperty(
                "AuthorLabel", cr);
        }

        private FileMenuInfoPropertyViewModel authors;
    }
}
