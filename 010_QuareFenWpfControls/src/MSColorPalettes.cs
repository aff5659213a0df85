using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace QuareFen.Wpf.Controls
{
    /// <summary>
    /// The drop-down part of MSColorPicker (its template part "ColorPalettes"): the colour palettes as items, a button named
    /// "NoColorButton" and the recent custom colours, shown only when there are some.
    /// </summary>
    public class MSColorPalettes : ItemsControl
    {
        public static readonly DependencyProperty RecentCustomColorsItemsSourceProperty =
            DependencyProperty.Register(nameof(RecentCustomColorsItemsSource), typeof(IEnumerable), typeof(MSColorPalettes), null);

        public static readonly DependencyProperty RecentCustomColorsVisibilityProperty =
            DependencyProperty.Register(nameof(RecentCustomColorsVisibility), typeof(Visibility), typeof(MSColorPalettes),
                new PropertyMetadata(Visibility.Collapsed));

        public MSColorPalettes()
        {
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnButtonClick));
        }

        public event EventHandler NoColorButtonClicked;

        public event EventHandler ItemClicked;

        public IEnumerable RecentCustomColorsItemsSource
        {
            get => (IEnumerable)GetValue(RecentCustomColorsItemsSourceProperty);
            set => SetValue(RecentCustomColorsItemsSourceProperty, value);
        }

        public Visibility RecentCustomColorsVisibility
        {
            get => (Visibility)GetValue(RecentCustomColorsVisibilityProperty);
            set => SetValue(RecentCustomColorsVisibilityProperty, value);
        }

        public void ShowRecentCustomColors()
        {
            RecentCustomColorsVisibility = RecentCustomColorsItemsSource?.Cast<object>().Any() == true ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            if ((e.OriginalSource as FrameworkElement)?.Name == "NoColorButton")
                NoColorButtonClicked?.Invoke(this, EventArgs.Empty);
            else
                ItemClicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
