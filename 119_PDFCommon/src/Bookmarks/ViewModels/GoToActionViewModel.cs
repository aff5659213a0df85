/*
 * Wraps a go-to bookmark action. It shows the destination page either as a page label or as a
 * 1-based number, and turns the destination type into a PageZoom. TryEdit opens the go-to dialog
 * with the current values and swaps in the new action only when the user confirms.
 */
using PDF;
using PDFCommon.Bookmarks.Dialogs;
using PDFCommon.Utils;
using System;

namespace PDFCommon.Bookmarks.ViewModels
{
    public class GoToActionViewModel : ActionViewModel<ActionGoTo>
    {
        private Document _document;
        /// <summary>
        /// When true, pages are shown by their page labels instead of by number.
        /// </summary>
        private bool _useLogicalPages;

        public GoToActionViewModel(ActionGoTo action, bool useLogicalPages, Document document)
            : base(action)
        {
            _document = document;
            _useLogicalPages = useLogicalPages;
        }

        public string DestinationPage
        {
            get
            {
                try
                {
                    // GetPage returns a 0-based index; without logical pages, index 0 is shown as
                    // "1". Any exception gives null instead of a page.
                    int page = PdfAction.Destination.GetPage(_document);
                    return _useLogicalPages ? _document.GetPageLabel(page) : (page + 1).ToString();
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        public PageZoom ZoomType
        {
            get
            {
                return GetZoomType();
            }
        }

        public override bool TryEdit()
        {
            // CustomZoom is passed on only when the current zoom is Custom; otherwise it is null.
            CreateGoToActionViewModel actionViewModel = new CreateGoToActionViewModel(_useLogicalPages, ZoomType) { DestinationPage = DestinationPage, CustomZoom = ZoomType == PageZoom.Custom ? PdfAction.Destination.Zoom : null };
            CreateGoToActionDialog createActionDialog = new CreateGoToActionDialog();
            createActionDialog.DataContext = actionViewModel;
            bool result = createActionDialog.ShowDialog().GetValueOrDefault();
            if (result)
            {
                // Both properties are computed from PdfAction, so both are raised after the action
                // is replaced.
                PdfAction = actionViewModel.Action.PdfAction;
                RaisePropertyChanged("DestinationPage");
                RaisePropertyChanged("ZoomType");
            }

            return result;
        }

        private PageZoom GetZoomType()
        {
            switch (PdfAction.Destination.Type)
            {
                case DestinationType.Destination_Fit:
                    return PageZoom.FitPage;
                case DestinationType.Destination_FitH:
                    return PageZoom.FitWidth;
                case DestinationType.Destination_XYZ:
                    double? zoom = PdfAction.Destination.Zoom;

                    // Under the PDF XYZ destination rules, a null or 0 zoom keeps the current
                    // zoom, so it maps to Inherited. A zoom of 1 maps to ActualSize, and a value
                    // such as 1.5 maps to Custom.
                    if (!zoom.HasValue || (zoom == 0))
                    {
                        return PageZoom.Inherited;
                    }
                    else if (zoom == 1)
                    {
                        return PageZoom.ActualSize;
                    }
                    else
                    {
                        return PageZoom.Custom;
                    }

                // Any other destination type is shown as Inherited.
                default:
                    return PageZoom.Inherited;
            }
        }
    }
}
