using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using DocumentLibrary;
using MiraLor.Controls.Ribbon;

namespace PowerPoint.View.Ribbon.Tabs
{
    /// <summary>
    /// The Animations tab: the current slide's animations (PowerPointViewModel's SlideAnimations), the one chosen in the
    /// list selected in the view model, and its Remove (RemoveAnimationCommand).
    /// </summary>
    public partial class AnimationsTab : OfficeRadRibbonTab
    {
        /// <summary>An animation of the list, shown by its id on the slide.</summary>
        public static readonly IValueConverter AnimationText = new AnimationTextConverter();

        public AnimationsTab()
        {
            InitializeComponent();
        }

        private PowerPointViewModel ViewModel => DataContext as PowerPointViewModel;

        private void Animations_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Animations.SelectedItem is AnimationInfo animation)
                ViewModel?.SelectAnimation(animation);
            else
                ViewModel?.UnselectAnimations();
        }

        private sealed class AnimationTextConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
                value is AnimationInfo animation ? "Animation " + animation.getId() : string.Empty;

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
        }
    }
}
