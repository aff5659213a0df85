/*
 * Describes one dash choice for a line style picker: the dash type, its name as text, and a png
 * image loaded by DpiAwareImageTools under that same name.
 */
namespace PDFCommon.ViewModels
{
    using MiraLor;

    using PDF;
    using Prism.Mvvm;
    using System.Windows.Media.Imaging;

    public class LineStyleItemViewModel : BindableBase
    {
        public BitmapImage BitmapImage { get; }

        public string LineStyle { get; }

        public LineDashType DashType { get; }

        public LineStyleItemViewModel(LineDashType lineDashType)
        {
            DashType = lineDashType;
            LineStyle = lineDashType.ToString();
            BitmapImage = DpiAwareImageTools.LoadImage(lineDashType.ToString(), "png");
        }
    }
}
