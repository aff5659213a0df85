/*
 * View model for the modal dialog that creates or edits a go-to-page bookmark action. It reads the
 * open document from the main window's data context. It takes the destination page as text, either
 * a logical label or a 1-based number. On confirm, it validates the page and builds a PDF go-to
 * action for the chosen zoom level, wrapped in a GoToActionViewModel. Callers read Action after
 * the dialog returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MiraLor;
using OfficeSuite.Localization;
using Prism.Commands;
using Prism.Mvvm;

namespace PDFApp.Bookmarks.ViewModels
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
            // Throws when the main window's DataContext is not a PdfDocumentViewModel, so this
            // dialog only works with a document open.
            _model = EldaNix.Current.MainWindow.DataContext as PdfDocumentViewModel;

            if (_model == null)
                throw new ArgumentNullException("PdfDocumentViewModel is null");

            _useLogicalPages = useLogicalPages;
            PagesCount = _model.Document.Pages.Count;
            // Custom is offered only when editing an action that already has a custom zoom.
            bool includeCustom = zoom == PageZoom.Custom;
            ZoomLevels = InitZoomLevels(includeCustom);
            SelectedZoomLevel = zoom;
            InitCommands();
        }

        public List<PageZoom> ZoomLevels { get; private set; }

        public PageZoom SelectedZoomLevel
        {
            get { return _selectedZoomLevel; }
            set
            {
                SetProperty(ref _selectedZoomLevel, value);
                // Any non-Custom choice removes Custom from the list, and nothing adds it back.
                // Once the user moves off Custom, it is gone for the rest of the dialog. The
                // removal is posted to the dispatcher, so the list changes after the current
                // setter, and any binding update that led to it, has finished. The removal is also
                // posted from the constructor, where Custom may not be in the list; Remove then
                // simply finds nothing.
                if (_selectedZoomLevel != PageZoom.Custom)
                {
                    EldaNix.Current.Dispatcher.BeginInvoke(
                        new System.Action(() =>
                        {
                            ZoomLevels.Remove(PageZoom.Custom);
                            RaisePropertyChanged("ZoomLevels");
                        })
                    );
                }
            }
        }

        public System.Windows.Input.ICommand ConfirmAddingCommand
        {
            get { return _confirmAddingCommand; }
        }

        public System.Windows.Input.ICommand CancelAddingCommand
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
        /// Action is built only after validation passes, so a true DialogResult always comes with a
        /// non-null Action.
        /// </summary>
        private void ConfirmAdding()
        {
            ValidatePage();

            if (IsPageInvalid == false)
            {
                Action = CreteGoToAction();
                DialogResult = true;
            }
        }

        /// <summary>
        /// In logical mode, any label that GetPageNumber rejects by throwing is caught below. In
        /// physical mode, the text must parse to a number from 1 up to the page count. With 10
        /// pages, "10" passes, while "0", "11" and "abc" all show the error and set IsPageInvalid.
        /// </summary>
        private void ValidatePage()
        {
            IsPageInvalid = false;

            try
            {
                if (_useLogicalPages == true)
                {
                    _model.Document.Pages.GetPageNumber(DestinationPage);
                }
                else
                {
                    int pageNumber;

                    if (int.TryParse(DestinationPage, out pageNumber) == false || pageNumber < 1 || _model.Document.Pages.Count < pageNumber)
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
            GaldeTix.Show(
                String.Format(LocalizersRegistry.Localize("InvalidPageNumberMessage"), DestinationPage),
                LocalizersRegistry.Localize("BookmarkGoToActionDialogTitle")
                );
        }

        private GoToActionViewModel CreteGoToAction()
        {
            // GetPageNumber's result is used directly as the page index. A physical entry is
            // 1-based, so "3" gives index 2.
            int number = _useLogicalPages ? _model.Document.Pages.GetPageNumber(DestinationPage) : int.Parse(DestinationPage) - 1;

            PDF.Page page = _model.Document.Pages[number];
            // Inverting the content-to-rectangle transform maps the rectangle's origin (0,0) back
            // into page content coordinates. That point becomes the destination's x and y.
            PDF.Matrix matrix = page.MakeTransformMappingContentToRect(0, 0, page.Width, page.Height);
            matrix.Invert();
            PDF.Point pt = matrix.ConvertPoint(new PDF.Point(0, 0));

            return new GoToActionViewModel(CreateActionBasedOnZoomLevel(page, pt), _useLogicalPages, _model.Document.Outline.Document);
        }

        /// <summary>
        /// FitPage and FitWidth become fit destinations, and the others become XYZ destinations.
        /// ActualSize uses zoom 1. Inherited uses a null zoom, which PDF treats as leaving the
        /// current zoom unchanged. Custom uses CustomZoom.
        /// </summary>
        private PDF.ActionGoTo CreateActionBasedOnZoomLevel(PDF.Page page, PDF.Point pt)
        {
            switch (SelectedZoomLevel)
            {
                case PageZoom.FitPage:
                    return PDF.ActionGoTo.CreateFit(page.Id);
                case PageZoom.FitWidth:
                    return PDF.ActionGoTo.CreateFitH(page.Id, pt.y);
                case PageZoom.ActualSize:
                    return PDF.ActionGoTo.CreateXYZ(page.Id, pt.x, pt.y, 1f);
                case PageZoom.Inherited:
                    return PDF.ActionGoTo.CreateXYZ(page.Id, pt.x, pt.y, null);
                case PageZoom.Custom:
                    return PDF.ActionGoTo.CreateXYZ(page.Id, pt.x, pt.y, CustomZoom);
                default:
                    throw new NotSupportedException("The Zoom Level is not defined! " + SelectedZoomLevel);
            }
        }

        /// <summary>
        /// Keeps the enum's declaration order and leaves out Custom unless includeCustom is true.
        /// </summary>
        private List<PageZoom> InitZoomLevels(bool includeCustom)
        {
            var zoomLevels = new List<PageZoom>();

            foreach (PageZoom zoomLevel in Enum.GetValues(typeof(PageZoom)).OfType<PageZoom>())
            {
                if (zoomLevel != PageZoom.Custom || includeCustom)
                {
                    zoomLevels.Add(zoomLevel);
                }
            }
            return zoomLevels;
        }
    }
}
