/*
 * Shows a color choice for an annotation property and keeps a seven-entry recent-colors list that
 * is published through the RecentColors property. OnApplyTemplate captures the template part named
 * "ColorPicker". On the first Loaded event the picker's own recent custom colors are merged into
 * the front of a fixed starting list, and older entries are pushed off the end. After that, each
 * change of SelectedColor to a color that is not in the list may replace the oldest entry with the
 * picker's first recent custom color.
 */
using QuareFen.Wpf.Controls;
using OfficeSuite.Localization;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using MiraLor = QuareFen;

namespace PDFEditorApp.Controls
{
    public class ColorPropertyControl : AnnotationPropertyControlBase
    {
        /// <summary>
        /// Assigned in OnApplyTemplate and null before that or when the template has no
        /// "ColorPicker" part; in that case InitRecentColors publishes the starting list unchanged.
        /// </summary>
        private MiraLor.ColorPickerMoreColors colorPicker;

        public string NoColorText
        {
            get => (string)GetValue(NoColorTextProperty);
            set => SetValue(NoColorTextProperty, value);
        }

        public Style ColorPickerStyle
        {
            get => (Style)GetValue(ColorPickerStyleProperty);
            set => SetValue(ColorPickerStyleProperty, value);
        }

        public Color SelectedColor
        {
            get => (Color)GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }

        public string TooltipTitle
        {
            get => (string)GetValue(TooltipTitleProperty);
            set => SetValue(TooltipTitleProperty, value);
        }

        public string TooltipDescription
        {
            get => (string)GetValue(TooltipDescriptionProperty);
            set => SetValue(TooltipDescriptionProperty, value);
        }

        public ObservableCollection<ColorItem> RecentColors
        {
            get => (ObservableCollection<ColorItem>)GetValue(RecentColorsProperty);
            private set => SetValue(RecentColorsPropertyKey, value);
        }

        /// <summary>
        /// Seed list of seven colors; every later update removes the last entry before inserting at
        /// index 0, so the length stays at seven.
        /// </summary>
        private readonly ObservableCollection<ColorItem> recentColors = new ObservableCollection<ColorItem>
        {
            new ColorItem((Color)ColorConverter.ConvertFromString("#FFEB3B")),
            new ColorItem((Color)ColorConverter.ConvertFromString("#97C15C")),
            new ColorItem((Color)ColorConverter.ConvertFromString("#4BA6EE")),
            new ColorItem((Color)ColorConverter.ConvertFromString("#E15241")),
            new ColorItem((Color)ColorConverter.ConvertFromString("#9031AA")),
            new ColorItem((Color)ColorConverter.ConvertFromString("#000000")),
            new ColorItem((Color)ColorConverter.ConvertFromString("#FFFFFF")),
        };

        public ColorPropertyControl() : base()
        {
            Loaded += ColorPropertyControl_Loaded;
        }

        public override void OnApplyTemplate()
        {
            colorPicker = (MiraLor.ColorPickerMoreColors)GetTemplateChild("ColorPicker");
        }

        private void InitRecentColors()
        {
            if (colorPicker != null)
            {
                // The picker's list is reversed so that inserting each item at index 0 leaves them
                // at the front in their original order. Example: the picker holds [A, B]; reversed
                // this gives B then A, and the inserts produce [A, B, seed1..seed5], with the last
                // two seeds dropped.
                var reversedItems = (colorPicker as MSColorPicker)?.RecentCustomColorsItemsSource.Reverse();
                if (reversedItems != null)
                {
                    if (reversedItems.Count() > 0)
                    {
                        foreach (var item in reversedItems)
                        {
                            recentColors.Remove(recentColors.Last());
                            recentColors.Insert(0, item);
                        }
                    }
                }
            }
            // Assigned after the merge so bindings see the final contents; OnSelectedColorChanged
            // later changes this same instance in place and relies on ObservableCollection change
            // notifications.
            RecentColors = recentColors;
        }

        private void ColorPropertyControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Unsubscribing first makes the merge run only once, so loading the control again does
            // not push more seed colors out.
            Loaded -= ColorPropertyControl_Loaded;
            InitRecentColors();
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The check compares each Color with the boxed new value through Equals; nothing
            // happens while RecentColors is still null, that is, before the first Loaded event.
            var ctrl = d as ColorPropertyControl;
            // if new color is not in recent colors, then add it or replace the oldest one
            if (ctrl != null && ctrl.RecentColors != null && ctrl.RecentColors.SingleOrDefault(i => i.Color.Equals(e.NewValue)) == null)
            {
                var colorPickerRecentItems = ((MSColorPicker)ctrl.colorPicker)?.RecentCustomColorsItemsSource;
                if (colorPickerRecentItems != null && colorPickerRecentItems.Count() > 0)
                {
                    // Only the picker's first recent entry is examined, and it is inserted only if
                    // it equals the new color; a new color that does not match that entry leaves
                    // RecentColors unchanged.
                    var color = colorPickerRecentItems.First().Color;
                    if (color.Equals(e.NewValue))
                    {
                        ctrl.RecentColors.Remove(ctrl.RecentColors.Last());
                        ctrl.RecentColors.Insert(0, colorPickerRecentItems.First());
                    }
                }
            }
        }

        /// <summary>
        /// RecentColors is set through this key; its default is null until InitRecentColors assigns
        /// the collection.
        /// </summary>
        public static readonly DependencyPropertyKey RecentColorsPropertyKey =
                DependencyProperty.RegisterReadOnly(nameof(RecentColors),
                typeof(ObservableCollection<ColorItem>),
                typeof(ColorPropertyControl),
                new PropertyMetadata(null)
                );

        /// <summary>
        /// Resolved once, at static initialization, from application resources, so
        /// Application.Current must exist by then. It is declared above ColorPickerStyleProperty
        /// because static fields initialize in textual order; if it were moved below, the default
        /// style would be null.
        /// </summary>
        private static readonly Style defaultStyle = (Style)Application.Current.FindResource("BigBasicColorPickerStyle");

        public static readonly DependencyProperty RecentColorsProperty = RecentColorsPropertyKey.DependencyProperty;

        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorPropertyControl),
                new PropertyMetadata(new PropertyChangedCallback(OnSelectedColorChanged)));

        public static readonly DependencyProperty TooltipTitleProperty =
            DependencyProperty.Register("TooltipTitle", typeof(string), typeof(ColorPropertyControl));

        public static readonly DependencyProperty TooltipDescriptionProperty =
            DependencyProperty.Register("TooltipDescription", typeof(string), typeof(ColorPropertyControl));

        public static readonly DependencyProperty ColorPickerStyleProperty =
            DependencyProperty.Register("ColorPickerStyle", typeof(Style), typeof(ColorPropertyControl),
                new PropertyMetadata(defaultStyle));

        /// <summary>
        /// The default text is fetched from the "NoColor" localization key once, when the type
        /// initializes, and stays whatever Localize returned at that moment.
        /// </summary>
        public static readonly DependencyProperty NoColorTextProperty = DependencyProperty.Register(
        "NoColorText",
        typeof(string),
        typeof(ColorPropertyControl),
        new PropertyMetadata(LocalizersRegistry.Localize("NoColor")));
    }
}
