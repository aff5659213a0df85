/*
 * Describes one chart type as an entry in the chart type picker: its group, a description from
 * InsertTypeDescriptor, a picture and an automation id built from the enum name.
 */
using Spreadsheet.Descriptors;
using System.Linq;
using System.Windows.Media;

namespace Spreadsheet.ViewModels
{
    public class ChartTypeDescription
    {
        DrawingImage _image;

        public ChartTypeDescription(string grp, DocumentLibrary.InsertType chartType)
        {
            ChartType = chartType;
            Group = grp;
            Desription = InsertTypeDescriptor.GetDescription(chartType);
        }

        public DocumentLibrary.InsertType ChartType { get; set; }

        public string Group { get; set; }

        public string Desription { get; set; }

        public DrawingImage Image
        {
            get
            {
                // The image is looked up once by the enum name; a missing or non-DrawingImage
                // entry leaves null, so the lookup is repeated on the next read.
                return _image = _image ?? SheetsResources.XamlImages[ChartType.ToString()] as DrawingImage;
            }
        }

        public string AutomationId => $"ChartType{Pascal(ChartType.ToString())}Item";

        /// <summary>
        /// Turns an upper-case name with underscores into Pascal case and skips empty parts, so
        /// "LINE__MARKERS" gives "LineMarkers".
        /// </summary>
        private static string Pascal(string screamingSnake) =>
            string.Concat(screamingSnake
                .Split('_')
                .Where(part => part.Length > 0)
                .Select(part => char.ToUpperInvariant(part[0]) + part.Substring(1).ToLowerInvariant()));
    }
}
