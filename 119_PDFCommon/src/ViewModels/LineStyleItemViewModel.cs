/*
 * Wraps one LineDashType for a style picker: its enum name serves as both the display text and the
 * name of the PNG image loaded for it.
 */
using Prism.Mvvm;
using System.Windows.Media.Imaging;
using MiraLor;

namespace PDFCommon.ViewModels
{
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
