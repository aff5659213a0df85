/*
 * Adapts a PageScrollZoom element to the touch zoom canvas by passing the zoom value straight to
 * and from the element.
 */
using ExcelLibInterop;
using QuareFen;
using QuareFen.Logging;
using OfficeSuite.Localization.Resources;
using Spreadsheet.Interfaces;
using Spreadsheet.Services;
using Spreadsheet.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Media.Converters;
using System.Windows.Threading;

namespace Spreadsheet
{
    public class TouchZoomCanvasPageScrollZoom : TouchZoomCanvas
    {        
        MiraLor.PageScrollZoom _pageElement;
        public TouchZoomCanvasPageScrollZoom(MiraLor.PageScrollZoom element) : base(element)
        {
            _pageElement = element;
        }

        /// <summary>
        /// Reads always report a completed, not-started gesture carrying the element's current
        /// zoom; writes copy only Zoom and ignore any center or state flags in the value.
        /// </summary>
        public override ZoomAndCenter ZoomWithCenter
        {
            get
            {
                return new ZoomAndCenter()
                {
                    Started = false,
                    Completed = true,
                    Zoom = _pageElement.Zoom
                };
            }
            set
            {
                _pageElement.Zoom = value.Zoom;
            }
        }
    }
}
