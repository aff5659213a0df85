using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for InkEditView.xaml
    /// </summary>
    public partial class InkEditView : UserControl
    {
        public InkEditView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Throws an invalid cast if the stored value is not an IInkEdit.
        /// </summary>
        public static IInkEdit GetInk(DependencyObject obj)
        {
            return (IInkEdit)obj.GetValue(InkProperty);
        }

        public static void SetInk(DependencyObject obj, IInkEdit value)
        {
            obj.SetValue(InkProperty, value);
        }

        /// <summary>
        /// Attached property holding the ink editor. When it is set on an InkEditView,
        /// a new view model for that editor becomes the data context of its panel.
        /// </summary>
        public static readonly DependencyProperty InkProperty =
            DependencyProperty.RegisterAttached("Ink", typeof(IInkEdit), typeof(InkEditView), new UIPropertyMetadata(OnInkChanged));

        /// <summary>
        /// Every new editor gets a fresh view model; clearing the property or setting it on another
        /// element leaves the old data context in place.
        /// </summary>
        private static void OnInkChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue is IInkEdit implementer && obj is InkEditView view)
            {
                view.ParentPanel.DataContext = new InkEditViewModel(implementer);
            }
        }
    }
}
