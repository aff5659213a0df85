/*
 * Backs the dialog that creates a go-to-page bookmark action for the active document. The user
 * types a destination page and picks a zoom level. The page is a physical number, or with logical
 * numbering on, a label the document resolves. ConfirmAdding validates the page and only if it is
 * valid builds the PDF action, wraps it in a GoToActionViewModel exposed as Action and sets
 * DialogResult to true. The chosen zoom decides which destination kind is created.
 */
using MiraLor;
using OfficeSuite.Localization;
using Prism.Commands;
using DelegateCommand = Prism.Commands.DelegateCommand;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace PDFCommon.Bookmarks.ViewModels
{
    public class CreateGoToActionViewModel : BindableBase
    {
        private PdfDocumentViewModel _model;
        private DelegateCommand _confirmAddingCommand;
        private DelegateCommand _cancelAddingCommand;
        private bool _isPageInvalid;
        private bool _useLogicalPages;
        private bool? _dialogResult;

        private string _destinationPage;
        private PageZoom _selectedZoomLevel;

        public CreateGoToActionViewModel(bool useLogicalPages, PageZoom zoom)
        {
            // Requires an active document; the page count and the document used to build the
            // action both come from this view model, captured at construction.
            _model = PDFApplication.ActivePdfDocumentViewModel;
            if (_model == null)
            {
                throw new ArgumentNullException("PdfDocumentViewModel is null");
            }

            _useLogicalPages = useLogicalPages;
            PagesCount = _model.Document.Pages.Count;

            // Custom is listed only when the starting zoom is Custom; otherwise InitZoomLevels
            // leaves it out.
            bool includeCustom = zoom == PageZoom.Custom;
            ZoomLevels = InitZoomLevels(includeCustom);
            SelectedZoomLevel = zoom;

            InitCommands();
        }

        public List<PageZoom> ZoomLevels { get; private set; }

        public PageZoom SelectedZoomLevel
        {
            get { return _selectedZoomLevel; }
            // Once any non-Custom level is selected, Custom is removed from the list by a call
            // posted with BeginInvoke rather than done inline while this setter runs, so it can't
            // be picked again. This also runs from the constructor; when Custom was never added,
            // the Remove does nothing.
            set
            {
                SetProperty(ref _selectedZoomLevel, value);
                if (_selectedZoomLevel != PageZoom.Custom)
                {
                    EldaNix.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ZoomLevels.Remove(PageZoom.Custom);
                        RaisePropertyChanged("ZoomLevels");
                    }));
                }
            }
        }

        public ICommand ConfirmAddingCommand
        {
            get { return _confirmAddingCommand; }
        }

        public ICommand CancelAddingCommand
        {
            get { return _cancelAddingCommand; }
        }

        public string DestinationPage
        {
            get { return _destinationPage; }
            set { SetProperty(ref _destinationPage, value); }
        }

        public GoToActionViewModel Action { get; private set; }

        // The zoom that a Custom choice keeps: that of the custom destination being edited.
        public double? CustomZoom { get; set; }

        public int PagesCount { get; private set; }

        public bool IsPageInvalid
        {
            get { return _isPageInvalid; }
            set { SetProperty(ref _isPageInvalid, value); }
        }

        public bool? DialogResult
        {
            get { return _dialogResult; }
            private set { SetProperty(ref _dialogResult, value); }
        }

        private void InitCommands()
        {
            _confirmAddingCommand = new DelegateCommand(ConfirmAdding);
            _cancelAddingCommand = new DelegateCommand(CancelAdding);
        }
        
        private void CancelAdding()
        {
            DialogResult = false;
        }

        /// <summary>
        /// A failed check leaves Action and DialogResult unchanged.
        /// </summary>
        private void ConfirmAdding()
        {
            ValidatePage();
            
            if (!IsPageInvalid)
            {
                Action = CreteGoToAction();
                DialogResult = true;
            }
        }

        /// <summary>
        /// Resets the flag first so each confirm is judged afresh. In logical mode a page is valid
        /// when GetPageNumber does not throw. In physical mode the text must parse to a number from
        /// 1 to Count: with 10 pages, "0", "11" and "abc" are rejected and "10" passes. Any
        /// exception in either mode also counts as invalid and shows the same message.
        /// </summary>
        private void ValidatePage()
        {
            IsPageInvalid = false;
            try
            {
                if (_useLogicalPages)
                {
                    _model.Document.Pages.GetPageNumber(this.DestinationPage);
                }
                else
                {
                    int number;
                    if (!int.TryParse(DestinationPage, out number)
                        || number < 1
                        || _model.Document.Pages.Count < number)
                    {
                        ShowErrorMessage();
                        IsPageInvalid = true;
                    }
                }
            }
            catch
            {
                ShowErrorMessage();
                IsPageInvalid = true;
            }
        }

        private void ShowErrorMessage()
        {
            MiraLor.GaldeTix.Show(string.Format(LocalizersRegistry.Localize("InvalidPageNumberMessage"), DestinationPage), LocalizersRegistry.Localize("BookmarkGoToActionDialogTitle"));
        }

        /// <summary>
        /// Converts the entry to a page index: logical labels go through GetPageNumber, and
        /// physical numbers are shifted down by one, so "1" selects Pages[0]. The page's content
        /// origin is then mapped into page space by inverting the content-to-rect transform, and
        /// that point anchors the destination.
        /// </summary>
        private GoToActionViewModel CreteGoToAction()
        {
            int pageNumber = _useLogicalPages ?
               _model.Document.Pages.GetPageNumber(DestinationPage) :
               int.Parse(DestinationPage) - 1;

            PDF.Page page = _model.Document.Pages[pageNumber];
            PDF.Matrix matrix = page.MakeTransformMappingContentToRect(0, 0, page.ContentWidth, page.ContentHeight);
            matrix.Invert();

            PDF.Point pt = matrix.ConvertPoint(new PDF.Point(0, 0));

            PDF.ActionGoTo actionGoTo = CreateActionBasedOnZoomLevel(page, pt);

            return new GoToActionViewModel(actionGoTo, _useLogicalPages, _model.Document.Outline.Document);
        }

        /// <summary>
        /// Maps the zoom choice to a destination kind. FitPage fits the whole page and FitWidth
        /// fits the width at the origin's y. ActualSize, Inherited and Custom are all XYZ
        /// destinations, with zoom 1, null zoom and CustomZoom in turn.
        /// </summary>
        private PDF.ActionGoTo CreateActionBasedOnZoomLevel(PDF.Page page, PDF.Point pt)
        {
            PDF.ActionGoTo actionGoTo;
            switch (SelectedZoomLevel)
            {
                case PageZoom.FitPage:
                    actionGoTo = PDF.ActionGoTo.CreateFit(_model.Document.Document, page.Id);
                    break;
                case PageZoom.FitWidth:
                    actionGoTo = PDF.ActionGoTo.CreateFitH(_model.Document.Document, page.Id, pt.y);
                    break;
                case PageZoom.ActualSize:
                    actionGoTo = PDF.ActionGoTo.CreateXYZ(_model.Document.Document, page.Id, pt.x, pt.y, 1);
                    break;
                case PageZoom.Inherited:
                    actionGoTo = PDF.ActionGoTo.CreateXYZ(_model.Document.Document, page.Id, pt.x, pt.y, null);
                    break;
                case PageZoom.Custom:
                    actionGoTo = PDF.ActionGoTo.CreateXYZ(_model.Document.Document, page.Id, pt.x, pt.y, CustomZoom);
                    break;
                default:
                    // Values outside the enum have no branch and throw.
                    throw new NotSupportedException("The Zoom Level is not defined! " + SelectedZoomLevel.ToString());
            }

            return actionGoTo;
        }

        /// <summary>
        /// Collects every PageZoom member in enum order, dropping Custom unless includeCustom is
        /// true.
        /// </summary>
        private List<PageZoom> InitZoomLevels(bool includeCustom)
        {
            List<PageZoom> toReturn = new List<PageZoom>();
            foreach (PageZoom zoom in Enum.GetValues(typeof(PageZoom)).OfType<PageZoom>())
            {
                if((zoom != PageZoom.Custom) | includeCustom)
                {
                    toReturn.Add(zoom);
                }
            }

            return toReturn;
        }

    }
}
