/*
 * Hosts the picture properties panel and exposes an attached Picture property. Each time that
 * property changes, ShapePropertiesView.Enable sets up the content area around a new
 * PictureViewModel built for the new IPictureEdit.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for PicturePropertiesView.xaml
    /// </summary>
    public partial class PicturePropertiesView : UserControl
    {
        public static readonly DependencyProperty PictureProperty = DependencyProperty.RegisterAttached(
            "Picture", typeof(IPictureEdit), typeof(PicturePropertiesView),
            new UIPropertyMetadata(OnPictureChanged));

        private static void OnPictureChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // If obj is not a PicturePropertiesView, the content element passed is null. A new
            // value that is not an IPictureEdit is passed as null.
            ShapePropertiesView.Enable<IPictureEdit>((obj as PicturePropertiesView)?.PicturePropertiesViewContent, args.NewValue as IPictureEdit, impl => new PictureViewModel(impl));
        }

        public static IPictureEdit GetPicture(DependencyObject obj)
        {
            return (IPictureEdit)obj.GetValue(PictureProperty);
        }

        public static void SetPicture(DependencyObject obj, IPictureEdit value)
        {
            obj.SetValue(PictureProperty, value);
        }


        public PicturePropertiesView()
        {
            InitializeComponent();
        }
    }
}
