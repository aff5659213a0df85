/*
 * Row view model for a go-to bookmark action. It shows the destination page, as a logical label or
 * a 1-based number, and a zoom type worked out from the PDF destination. TryEdit opens the go-to
 * dialog with those values filled in. Only on OK does it replace PdfAction and notify the bound
 * properties; the owning list then swaps the new action into the bookmark's sequence.
 */
using System;
using MiraLor;
using OfficeSuite.Localization;

namespace PDFApp.Bookmarks.ViewModels
{
    public class GoToActionViewModel : ActionViewModel<PDF.ActionGoTo>
    {
        private PDF.Document _document;
        private bool _useLogicalPages;

        public GoToActionViewModel(PDF.ActionGoTo action, bool useLogicalPages, PDF.Document document)
            : base(action)
        {
            _document = document;
            _useLogicalPages = useLogicalPages;
        }

        /// <summary>
        /// GetPage returns a 0-based index; in physical mode, index 4 is shown as "5". Any failure
        /// to resolve the page yields null.
        /// </summary>
        public string DestinationPage
        {
            get
            {
                try
                {
                    int page = PdfAction.Destination.GetPage(_document);

                    return _useLogicalPages
                        ? _document.GetPageLabel(page)
                        : (page + 1).ToString();
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
        
        public PageZoom ZoomType
        {
            get { return GetZoomType(); }
        }

        public override bool TryEdit()
        {
            var editAction = new CreateGoToActionViewModel(_useLogicalPages, ZoomType)
            {
                DestinationPage = DestinationPage,
                CustomZoom = ZoomType == PageZoom.Custom ? PdfAction.Destination.Zoom : null,
            };

            bool? res = new Dialogs.CreateGoToActionDialog() { DataContext = editAction }.ShowDialog();
            // A dialog closed without a result counts as cancelled.
            bool result = res ?? false;

            if (result)
            {
                PdfAction = editAction.Action.PdfAction;
                RaisePropertyChanged("DestinationPage");
                RaisePropertyChanged("ZoomType");
            }

            return result;
        }

        /// <summary>
        /// XYZ destinations are mapped by their zoom: null or 0 gives Inherited, exactly 1 gives
        /// ActualSize, and any other value, such as 1.5, gives Custom. Destination types other than
        /// FitPage, FitWidth and XYZ are shown as Inherited.
        /// </summary>
        private PageZoom GetZoomType()
        {
            switch (PdfAction.Destination.Type)
            {
                case PDF.DestinationType.FitPage: return PageZoom.FitPage;
                case PDF.DestinationType.FitWidth: return PageZoom.FitWidth;
                case PDF.DestinationType.XYZ:
                    {
                        var destinationZoom = PdfAction.Destination.Zoom;

                        if ((destinationZoom.HasValue == false) || (destinationZoom == 0))
                        {
                            return PageZoom.Inherited;
                        }
                        else
                        {
                            if (destinationZoom == 1)
                            {
                                return PageZoom.ActualSize;
                            }
                            else
                            {
                                return PageZoom.Custom;
                            }
                        }
                    }
                default: return PageZoom.Inherited;
            }
        }
    }
}
