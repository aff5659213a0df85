/*
 * Holds thumbnail view-model shapes: a named group wrapping an item array, and an abstract base
 * for one thumbnail whose image starts as a shared blank placeholder. Only Image is set through
 * SetProperty.
 */
namespace MiraLor.Controls
{
    public sealed class GroupThumbnailInfoViewModel<T>
    {
        public string Name
        {
            get;
            set;
        }

        public T[] Items
        {
            get;
            set;
        }
    }

    public abstract class ThumbnailInfoViewModel<T> : MiraLor.ViewModelBase
    {
        private System.Windows.Media.ImageSource image = BLANK_THUMB_IMG;
        /// <summary>
        /// Static, so it is set once per closed T before any instance's image initializer reads it;
        /// Application.Current must already exist then.
        /// </summary>
        private static readonly System.Windows.Media.ImageSource BLANK_THUMB_IMG = System.Windows.Application.Current.Resources.Image("blank_thumbnail");

        public T ItemID
        {
            get;
            set;
        }

        public System.Windows.Media.ImageSource Image
        {
            get
            {
                return this.image;
            }
            set
            {
                SetProperty(ref this.image, value, "Image");
            }
        }

        public string Name
        {
            get;
            set;
        }

        public string AutomationId
        {
            get;
            set;
        }
    }
}
