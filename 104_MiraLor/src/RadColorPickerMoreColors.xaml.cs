/*
 * Extends the Telerik colour picker with a more-colours button that opens a ColorEditorDialog, a
 * recent-colours list shared by every instance, and custom handling of the palette header button.
 * The constructor fills localized texts, binds the static recent list and wires mouse, load,
 * unload and click handlers. A mouse-up on the more-colours button closes the drop-down and runs
 * the lazily built command; on OK the dialog result becomes SelectedItem, Command runs and the
 * colour is added to the recent list. Each time the split button's drop-down opens, palette
 * selection is brought in line with SelectedItem.
 */
using MiraLor.Controls;
using MiraLor.Utils;
using OfficeSuite.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace MiraLor
{
    public partial class ColorPickerMoreColors : RadColorPicker
    {
        /// <summary>
        /// The empty default is replaced in the constructor by the localized "Generic_MoreColors"
        /// text.
        /// </summary>
        public static readonly DependencyProperty MoreColorsLabelProperty =
            DependencyProperty.Register(nameof(MoreColorsLabel), typeof(string), typeof(ColorPickerMoreColors),
                new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty MoreColorsImageSourceProperty =
            DependencyProperty.Register(nameof(MoreColorsImageSource), typeof(ImageSource), typeof(ColorPickerMoreColors),
                new PropertyMetadata(null));
        /// <summary>
        /// The constructor assigns the internal dialog command here, but OnMoreColorsUp executes
        /// the backing field directly, so assigning another command does not change what a mouse-up
        /// runs.
        /// </summary>
        public static readonly DependencyProperty MoreColorsCommandProperty =
            DependencyProperty.Register(nameof(MoreColorsCommand), typeof(ICommand), typeof(ColorPickerMoreColors),
                new PropertyMetadata(null));
        public static readonly DependencyProperty MoreColorsCommandParameterProperty =
            DependencyProperty.Register(nameof(MoreColorsCommandParameter), typeof(object), typeof(ColorPickerMoreColors),
                new PropertyMetadata(null));
        public static readonly DependencyProperty MoreColorsImageVisibilityProperty =
            DependencyProperty.Register(nameof(MoreColorsImageVisibility), typeof(Visibility), typeof(ColorPickerMoreColors),
                new PropertyMetadata(Visibility.Collapsed));
        /// <summary>
        /// Executed with a null argument on every Click of the picker, with no CanExecute check.
        /// </summary>
        public static readonly DependencyProperty ClickCommandProperty = DependencyProperty.Register(nameof(ClickCommand), typeof(ICommand),
                typeof(ColorPickerMoreColors));

        [Description("MoreColorsLabel")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string MoreColorsLabel
        {
            get { return (string)GetValue(MoreColorsLabelProperty); }
            set { SetValue(MoreColorsLabelProperty, value); }
        }

        [Description("MoreColorsImageSource")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ImageSource MoreColorsImageSource
        {
            get { return (ImageSource)GetValue(MoreColorsImageSourceProperty); }
            set { SetValue(MoreColorsImageSourceProperty, value); }
        }

        [Description("MoreColorsCommand")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ICommand MoreColorsCommand
        {
            get { return (ICommand)GetValue(MoreColorsCommandProperty); }
            set { SetValue(MoreColorsCommandProperty, value); }
        }

        [Description("MoreColorsCommandParameter")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public object MoreColorsCommandParameter
        {
            get { return GetValue(MoreColorsCommandParameterProperty); }
            set { SetValue(MoreColorsCommandParameterProperty, value); }
        }

        public Visibility MoreColorsImageVisibility
        {
            get { return (Visibility)GetValue(MoreColorsImageVisibilityProperty); }
            set { SetValue(MoreColorsImageVisibilityProperty, value); }
        }

        [Description("ClickCommand")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ICommand ClickCommand
        {
            get { return (ICommand)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }

        /// <summary>
        /// Static, so every picker instance shows and edits the same list; as a BindingList it
        /// notifies bound views when items are inserted or removed.
        /// </summary>
        private static BindingList<ColorItem> _recentColors = new BindingList<ColorItem>();

        private DelegateCommand _moreColorsCommand;
        /// <summary>
        /// Created on first read; the constructor reads it, so the backing field is non-null from
        /// then on, which OnMoreColorsUp relies on.
        /// </summary>
        private ICommand ShowMoreColorsDialogCommand =>
            _moreColorsCommand ?? (_moreColorsCommand = new DelegateCommand(arg => RunColorEditor()));

        /// <summary>
        /// Set by RadColorPicker_DropDownOpen; the button and its original border brush are kept so
        /// the click handler can restore the border.
        /// </summary>
        private RadColorSelector _colorSelector;
        private RadButton _noColorButton;
        private Brush _noColorButtonRectBrush;

        public ColorPickerMoreColors()
        {
            InitializeComponent();
            // Setting the DataContext makes bindings on the button resolve against this control's
            // properties rather than an inherited context.
            xMoreColorsButton.DataContext = this;

            MoreColorsLabel = LocalizersRegistry.Localize("Generic_MoreColors");
            MoreColorsCommand = ShowMoreColorsDialogCommand;

            IsRecentColorsActive = true;
            RecentColorsHeaderText = LocalizersRegistry.Localize("Generic_RecentColors");
            RecentColorsItemsSource = _recentColors;

            StandardPaletteHeaderText = LocalizersRegistry.Localize("Generic_StandardColors");

            // Registered with handledEventsToo set to true, so it runs even if the button has
            // already marked the mouse-up as handled.
            xMoreColorsButton.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnMoreColorsUp), true);
            Loaded += RadColorSelectorMoreColors_Loaded;
            Unloaded += RadColorPickerMoreColors_Unloaded;
            Click += RadColorPickerMoreColors_Click;
        }

        private void RunColorEditor()
        {
            // The context is restored in two stages: before SelectedItem is set and Command runs,
            // then its binding after the colour is recorded; a cancelled dialog skips both.
            var saveContext = FrameworkElementUtils.SaveDataContext(this);
            // Only R, G and B are passed, so the dialog starts from an opaque copy of the current
            // colour; alpha is dropped.
            var colorEditor = new ColorEditorDialog(
                Color.FromRgb(SelectedColor.R,
                SelectedColor.G,
                SelectedColor.B))
            {
                Owner = Window.GetWindow(this),
            };

            if (colorEditor.ShowDialog() == true &&
                colorEditor.DialogResult == true)
            {
                FrameworkElementUtils.RestoreDataContextForElement(this, saveContext);

                // A new ColorItem compares equal to any palette item with the same Color, because
                // ColorItem equality ignores the tooltip.
                SelectedItem = new ColorItem(colorEditor.SelectedColor);

                if (Command != null)
                {
                    var commParam = CommandParameter;
                    if (Command.CanExecute(commParam))
                    {
                        Command.Execute(commParam);
                    }
                }

                AddToRecentColors(colorEditor.SelectedColor);

                FrameworkElementUtils.RestoreDataContextBindingForElement(this, saveContext);
            }
        }

        /// <summary>
        /// Trims, inserts at the front, then trims again, so the list never exceeds the column
        /// count. The automatic colour and colours already present are skipped, and an existing
        /// colour is not moved to the front.
        /// </summary>
        private void AddToRecentColors(Color newitem)
        {
            // Trimming first means a list that is already too long is cut down even when the new
            // colour is rejected as automatic or a duplicate.
            var resentItems = ReduceRecentItemsIfNeeded(RecentColorsItemsSource as Collection<ColorItem>);
            var item = new ColorItem(newitem);
            // Contains uses ColorItem.Equals, so a colour is a duplicate whenever its Color
            // matches, whatever its tooltip.
            if (resentItems != null &&
                newitem != AutomaticColor &&
                !resentItems.Contains(item))
            {
                resentItems.Insert(0, item);
                // Example with a column count of 10: a full list of 10 grows to 11 after the
                // insert and this call removes the oldest, last entry.
                ReduceRecentItemsIfNeeded(resentItems);
            }
        }

        /// <summary>
        /// Keeps the first MainPaletteColumnsCount items and removes the rest from the end
        /// backwards; null is returned unchanged. With 12 items and 10 columns, indexes 11 and then
        /// 10 are removed.
        /// </summary>
        private Collection<ColorItem> ReduceRecentItemsIfNeeded(Collection<ColorItem> resentItems)
        {
            if (resentItems != null && resentItems.Count > MainPaletteColumnsCount)
            {
                for (int i = resentItems.Count - 1; i >= MainPaletteColumnsCount; i--)
                {
                    resentItems.RemoveAt(i);
                }
            }
            return resentItems;
        }

        private void OnMoreColorsUp(object sender, MouseButtonEventArgs e)
        {
            // The drop-down is closed before the dialog runs; marking the event handled stops the
            // mouse-up from going further up the tree.
            if (_moreColorsCommand != null)
            {
                IsDropDownOpen = false;
                ((ICommand)_moreColorsCommand).Execute(null);
                e.Handled = true;
            }
        }

        private void RadColorPicker_DropDownOpen(object sender, RadRoutedEventArgs e)
        {
            // The as-cast leaves null when the split button's drop-down content is not a
            // RadColorSelector.
            var paletteView = this.FindChildByType<RadSplitButton>().DropDownContent as RadColorSelector;
            // Hooks are set up only when the selector instance changes, so the same header button
            // is not subscribed twice.
            if (_colorSelector != paletteView)
            {
                _colorSelector = paletteView;
                _noColorButton = null;
                if (_colorSelector != null)
                {
                    var noColor = _colorSelector?.FindChildByType<RadButton>();
                    // Only the first RadButton found is considered, and only if it is named
                    // "PaletteHeader".
                    if (noColor != null && noColor.Name == "PaletteHeader")
                    {
                        _noColorButton = noColor;
                        _noColorButtonRectBrush = noColor.BorderBrush;
                        // Its click handling is taken over: after removal,
                        // ColorSelector_NoColorButtonClicked is attached in its place.
                        RemoveControlEvent.RemoveClickEvent(noColor);
                        noColor.Click += ColorSelector_NoColorButtonClicked;
                    }
                }
            }
        }

        private void ColorSelector_NoColorButtonClicked(object sender, RoutedEventArgs e)
        {
            if (_colorSelector is RadColorSelector selector)
            {
                _noColorButton.BorderBrush = _noColorButtonRectBrush;

                // When the automatic colour is already selected, assigning it again would change
                // nothing, so the current SelectedItem is pushed to an active binding's source
                // instead.
                if (_colorSelector.AutomaticColor == _colorSelector.SelectedColor)
                {
                    var ee = GetBindingExpression(SelectedItemProperty);
                    if (ee != null && ee.Status == BindingStatus.Active)
                    {
                        ee.UpdateSource();
                    }
                }
                else
                {
                    // Selecting the automatic colour on the inner selector.
                    _colorSelector.SelectedItem = new ColorItem(_colorSelector.AutomaticColor);
                }
                // Runs the selector's command without a CanExecute check, unlike RunColorEditor,
                // then closes the drop-down.
                _colorSelector.Command?.Execute(_colorSelector.CommandParameter);
                IsDropDownOpen = false;
            }
        }

        private void RadColorPickerMoreColors_Click(object sender, RoutedEventArgs e)
        {
            ClickCommand?.Execute(null);
        }

        private void RadColorPickerMoreColors_Unloaded(object sender, RoutedEventArgs e)
        {
            var split = this.FindChildByType<RadSplitButton>();
            if (split != null)
            {
                // Pairs with the subscription in the Loaded handler, so a control that is unloaded
                // and loaded again holds only one handler.
                split.DropDownOpened -= Split_DropDownOpened;
            }
        }

        private void RadColorSelectorMoreColors_Loaded(object sender, RoutedEventArgs e)
        {
            var split = this.FindChildByType<RadSplitButton>();
            if (split != null)
            {
                split.DropDownOpened += Split_DropDownOpened;
            }
        }

        private void Split_DropDownOpened(object sender, RoutedEventArgs e)
        {
            if ((sender as RadSplitButton)?.DropDownContent is RadColorSelector colorView)
            {
                IEnumerable<RadColorPaletteView> palettes = colorView.ChildrenOfType<RadColorPaletteView>();
                if (palettes != null)
                {
                    foreach (var paletteView in palettes)
                    {
                        // Contains uses ColorItem equality, so a palette entry matches
                        // SelectedItem by colour; every palette without a match has its selection
                        // cleared, so only matching palettes show a highlight.
                        if (paletteView.Items.Contains(SelectedItem))
                        {
                            if (paletteView.SelectedItem != SelectedItem)
                            {
                                paletteView.SelectedItem = SelectedItem;
                            }
                        }
                        else
                        {
                            paletteView.SelectedItems.Clear();
                        }
                    }
                }
            }
        }
    }
}
