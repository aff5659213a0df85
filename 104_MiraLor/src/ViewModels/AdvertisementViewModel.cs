/*
 * Holds one advertisement: the image to show and the link to open. Both are fixed by the
 * constructor and have no setters.
 */
using System.Windows.Media;

namespace MiraLor.ViewModels
{
    public class AdvertisementViewModel : Prism.Mvvm.BindableBase
    {
        public AdvertisementViewModel(ImageSource image, string linkToOpen)
        {
            Image = image;
            LinkToOpen = linkToOpen;
        }

        public ImageSource Image { get; }
        public string LinkToOpen { get; }
    }
}
