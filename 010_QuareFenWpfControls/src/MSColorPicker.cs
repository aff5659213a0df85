/*
 * A color picker control built from two template parts, a split button and a palette drop-down.
 * Most of its dependency properties are only stored here, and this class reads few of them itself.
 * OnApplyTemplate finds the parts by name and hooks their events. A split button click raises the
 * Click routed event and then runs Command, and opening or closing the drop-down raises
 * DropDownOpened or DropDownClosed. A palette item or no-color click closes the drop-down.
 * SelectedColor drives Content through a binding and raises SelectedColorChanged, and when
 * IsDropDownOpenAllowed is true, preview mouse handlers let a left click anywhere on the control
 * toggle the drop-down.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Fluent;
using Orientation = System.Windows.Controls.Orientation;

namespace QuareFen.Wpf.Controls
{
    public class MSColorPicker : Control
    {
        /// <summary>
        /// Defaults to black. Every change goes through OnSelectedColorPropertyChanged, which
        /// raises SelectedColorChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register(nameof(SelectedColor), typeof(Color), typeof(MSColorPicker),
                new PropertyMetadata(Colors.Black, OnSelectedColorPropertyChanged));

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(MSColorPicker),
                new PropertyMetadata(null));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(MSColorPicker), null);

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(MSColorPicker), null);

        public static readonly DependencyProperty CommandTargetProperty =
            DependencyProperty.Register(nameof(CommandTarget), typeof(UIElement), typeof(MSColorPicker), null);

        public static readonly DependencyProperty PaletteItemsTemplateProperty =
            DependencyProperty.Register(nameof(PaletteItemsTemplate), typeof(DataTemplate), typeof(MSColorPicker),
                null);

        /// <summary>
        /// Defaults to 10. This class only stores the value.
        /// </summary>
        public static readonly DependencyProperty ThemePaletteColumnsCountProperty =
            DependencyProperty.Register(nameof(ThemePaletteColumnsCount), typeof(int), typeof(MSColorPicker),
                new PropertyMetadata(10));

        public static readonly DependencyProperty ThemePaletteOrientationProperty =
            DependencyProperty.Register(nameof(ThemePaletteOrientation), typeof(Orientation), typeof(MSColorPicker),
                new PropertyMetadata(Orientation.Vertical));

        public static readonly DependencyProperty ThemePaletteTextProperty =
            DependencyProperty.Register(nameof(ThemePaletteText), typeof(string), typeof(MSColorPicker),
                new PropertyMetadata("Theme Colors"));

        public static readonly DependencyProperty ThemePaletteItemsSourceProperty =
            DependencyProperty.Register(nameof(ThemePaletteItemsSource), typeof(IEnumerable), typeof(MSColorPicker),
                new PropertyMetadata(null));

        public static readonly DependencyProperty ThemePaletteItemsStyleProperty =
            DependencyProperty.Register(nameof(ThemePaletteItemsStyle), typeof(Style), typeof(MSColorPicker),
                new PropertyMetadata(null));

        public static readonly DependencyProperty StandardPaletteTextProperty =
            DependencyProperty.Register(nameof(StandardPaletteText), typeof(string), typeof(MSColorPicker),
                new PropertyMetadata("Standard Colors"));

        public static readonly DependencyProperty StandardPaletteVisibilityProperty =
            DependencyProperty.Register(nameof(StandardPaletteVisibility), typeof(Visibility), typeof(MSColorPicker),
                new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty StandardPaletteItemsSourceProperty =
            DependencyProperty.Register(nameof(StandardPaletteItemsSource), typeof(IEnumerable), typeof(MSColorPicker),
                new PropertyMetadata(null));

        public static readonly DependencyProperty RecentCustomColorsTextProperty =
            DependencyProperty.Register(nameof(RecentCustomColorsText), typeof(string), typeof(MSColorPicker),
                new PropertyMetadata("Recent Colors"));

        public static readonly DependencyProperty IsRecentCustomColorsActiveProperty =
            DependencyProperty.Register(nameof(IsRecentCustomColorsActive), typeof(bool), typeof(MSColorPicker),
                new PropertyMetadata(false));

        public static readonly DependencyProperty RecentCustomColorsItemsSourceProperty =
            DependencyProperty.Register(nameof(RecentCustomColorsItemsSource), typeof(IEnumerable),
                typeof(MSColorPicker), new PropertyMetadata(null));

        public static readonly DependencyProperty MainPaletteVisibilityProperty =
            DependencyProperty.Register(nameof(MainPaletteVisibility), typeof(Visibility), typeof(MSColorPicker),
                new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty MainPaletteItemsSourceProperty =
            DependencyProperty.Register(nameof(MainPaletteItemsSource), typeof(IEnumerable), typeof(MSColorPicker),
                new PropertyMetadata(null));

        public static readonly DependencyProperty NoColorTextProperty =
            DependencyProperty.Register(nameof(NoColorText), typeof(string), typeof(MSColorPicker),
                new PropertyMetadata("No Color"));

        public static readonly DependencyProperty NoColorVisibilityProperty =
            DependencyProperty.Register(nameof(NoColorVisibility), typeof(Visibility), typeof(MSColorPicker),
                new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// It has no change callback, so writing it runs no code in this class. The palette click
        /// handlers below set it back to false, and the mouse release handler toggles it.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register(nameof(IsDropDownOpen), typeof(bool), typeof(MSColorPicker),
                new PropertyMetadata(false, null));

        public static readonly DependencyProperty AutomaticColorProperty =
            DependencyProperty.Register(nameof(AutomaticColor), typeof(Color), typeof(MSColorPicker),
                new PropertyMetadata(Colors.Black));

        public static readonly DependencyProperty ColorPalettesStyleProperty =
            DependencyProperty.Register(nameof(ColorPalettesStyle), typeof(Style), typeof(MSColorPicker),
                new PropertyMetadata(null));

        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register(nameof(Content), typeof(object), typeof(MSColorPicker), null);

        public static readonly DependencyProperty ContentTemplateProperty =
            DependencyProperty.Register(nameof(ContentTemplate), typeof(DataTemplate), typeof(MSColorPicker), null);

        public static readonly DependencyProperty AdditionalContentProperty =
            DependencyProperty.Register(nameof(AdditionalContent), typeof(object), typeof(MSColorPicker),
                new PropertyMetadata(null));

        public static readonly DependencyProperty AdditionalContentTemplateProperty =
            DependencyProperty.Register(nameof(AdditionalContentTemplate), typeof(DataTemplate), typeof(MSColorPicker),
                null);

        public static readonly DependencyProperty ColorPropertyPathProperty =
            DependencyProperty.Register(nameof(ColorPropertyPath), typeof(string), typeof(MSColorPicker),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty DropDownPlacementProperty =
            DependencyProperty.Register(nameof(DropDownPlacement), typeof(PlacementMode), typeof(MSColorPicker),
                new PropertyMetadata(PlacementMode.Bottom));

        /// <summary>
        /// Defaults to false, so the preview mouse handlers are not attached until this is first
        /// set to true. The callback attaches or detaches them.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenAllowedProperty =
            DependencyProperty.Register(nameof(IsDropDownOpenAllowed), typeof(bool), typeof(MSColorPicker),
                new PropertyMetadata(false, OnIsDropDownOpenAllowedChanged));

        public static readonly DependencyProperty SplitButtonStyleProperty =
            DependencyProperty.Register(nameof(SplitButtonStyle), typeof(Style), typeof(MSColorPicker), null);

        /// <summary>
        /// Click, DropDownOpened and DropDownClosed bubble with this picker as their source, so
        /// ancestors can handle them. They are raised from the split button handlers further down.
        /// </summary>
        public static readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent(nameof(Click), RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                typeof(MSColorPicker));

        public static readonly RoutedEvent DropDownOpenedEvent =
            EventManager.RegisterRoutedEvent(nameof(DropDownOpened), RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(MSColorPicker));

        public static readonly RoutedEvent DropDownClosedEvent =
            EventManager.RegisterRoutedEvent(nameof(DropDownClosed), RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(MSColorPicker));

        /// <summary>
        /// Set from the template part named "ColorPalettes". It is null before a template is
        /// applied or when the template has no such part of this type, so each use checks for null.
        /// </summary>
        private MSColorPalettes colorPalettes;

        /// <summary>
        /// Set from the template part named "SplitButton", with the same null cases as
        /// colorPalettes.
        /// </summary>
        private MSSplitButton splitButton;

        /// <summary>
        /// The type-keyed default style key selects this control's theme style. Every instance gets
        /// the automation id "ColorPickerPalette" unless one is set.
        /// </summary>
        static MSColorPicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MSColorPicker),
                new FrameworkPropertyMetadata(typeof(MSColorPicker)));

            System.Windows.Automation.AutomationProperties.AutomationIdProperty.OverrideMetadata(
                typeof(MSColorPicker),
                new FrameworkPropertyMetadata("ColorPickerPalette"));
        }

        public MSColorPicker()
        {
            DefaultStyleKey = typeof(MSColorPicker);

            // Keys are swallowed while the drop-down is open; see MSColorPicker_KeyDown.
            KeyDown += MSColorPicker_KeyDown;

            // Content follows SelectedColor through this one-way binding until Content is given a
            // local value, which replaces the binding.
            SetBinding(ContentProperty, new Binding(nameof(SelectedColor)) { Source = this });
        }

        /// <summary>
        /// A plain CLR event, raised by OnSelectedColorChanged after each SelectedColor change.
        /// </summary>
        public event EventHandler SelectedColorChanged;

        /// <summary>
        /// Handlers are stored in the element's routed handler store, not in a delegate field, so
        /// they fire for Click raised through RaiseEvent.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add => AddHandler(ClickEvent, value);
            remove => RemoveHandler(ClickEvent, value);
        }

        public event RoutedEventHandler DropDownOpened
        {
            add => AddHandler(DropDownOpenedEvent, value);
            remove => RemoveHandler(DropDownOpenedEvent, value);
        }

        public event RoutedEventHandler DropDownClosed
        {
            add => AddHandler(DropDownClosedEvent, value);
            remove => RemoveHandler(DropDownClosedEvent, value);
        }

        #region Properties

        public string ColorPropertyPath
        {
            get { return (string)GetValue(ColorPropertyPathProperty); }
            set { SetValue(ColorPropertyPathProperty, value); }
        }

        [TypeConverter(typeof(CommandConverter))]
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public UIElement CommandTarget
        {
            get { return (UIElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }

        public DataTemplate PaletteItemsTemplate
        {
            get { return (DataTemplate)GetValue(PaletteItemsTemplateProperty); }
            set { SetValue(PaletteItemsTemplateProperty, value); }
        }

        public int ThemePaletteColumnsCount
        {
            get { return (int)GetValue(ThemePaletteColumnsCountProperty); }
            set { SetValue(ThemePaletteColumnsCountProperty, value); }
        }

        public Orientation ThemePaletteOrientation
        {
            get { return (Orientation)GetValue(ThemePaletteOrientationProperty); }
            set { SetValue(ThemePaletteOrientationProperty, value); }
        }

        public Color SelectedColor
        {
            get => (Color)GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public string RecentCustomColorsText
        {
            get { return (string)GetValue(RecentCustomColorsTextProperty); }
            set { SetValue(RecentCustomColorsTextProperty, value); }
        }

        public bool IsRecentCustomColorsActive
        {
            get { return (bool)GetValue(IsRecentCustomColorsActiveProperty); }
            set { SetValue(IsRecentCustomColorsActiveProperty, value); }
        }

        public IEnumerable RecentCustomColorsItemsSource
        {
            get { return (IEnumerable)GetValue(RecentCustomColorsItemsSourceProperty); }
            set { SetValue(RecentCustomColorsItemsSourceProperty, value); }
        }

        public string ThemePaletteText
        {
            get { return (string)GetValue(ThemePaletteTextProperty); }
            set { SetValue(ThemePaletteTextProperty, value); }
        }

        public string NoColorText
        {
            get { return (string)GetValue(NoColorTextProperty); }
            set { SetValue(NoColorTextProperty, value); }
        }

        public Visibility NoColorVisibility
        {
            get { return (Visibility)GetValue(NoColorVisibilityProperty); }
            set { SetValue(NoColorVisibilityProperty, value); }
        }

        public string StandardPaletteText
        {
            get { return (string)GetValue(StandardPaletteTextProperty); }
            set { SetValue(StandardPaletteTextProperty, value); }
        }

        public Visibility StandardPaletteVisibility
        {
            get { return (Visibility)GetValue(StandardPaletteVisibilityProperty); }
            set { SetValue(StandardPaletteVisibilityProperty, value); }
        }

        public IEnumerable StandardPaletteItemsSource
        {
            get { return (IEnumerable)GetValue(StandardPaletteItemsSourceProperty); }
            set { SetValue(StandardPaletteItemsSourceProperty, value); }
        }

        public Visibility MainPaletteVisibility
        {
            get { return (Visibility)GetValue(MainPaletteVisibilityProperty); }
            set { SetValue(MainPaletteVisibilityProperty, value); }
        }

        public IEnumerable MainPaletteItemsSource
        {
            get { return (IEnumerable)GetValue(MainPaletteItemsSourceProperty); }
            set { SetValue(MainPaletteItemsSourceProperty, value); }
        }

        public IEnumerable ThemePaletteItemsSource
        {
            get { return (IEnumerable)GetValue(ThemePaletteItemsSourceProperty); }
            set { SetValue(ThemePaletteItemsSourceProperty, value); }
        }

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        public Style ThemePaletteItemsStyle
        {
            get { return (Style)GetValue(ThemePaletteItemsStyleProperty); }
            set { SetValue(ThemePaletteItemsStyleProperty, value); }
        }

        public Style ColorPalettesStyle
        {
            get { return (Style)GetValue(ColorPalettesStyleProperty); }
            set { SetValue(ColorPalettesStyleProperty, value); }
        }

        public Color AutomaticColor
        {
            get
            {
                return (Color)GetValue(AutomaticColorProperty);
            }
            set
            {
                SetValue(AutomaticColorProperty, value);
            }
        }

        public PlacementMode DropDownPlacement
        {
            get { return (PlacementMode)GetValue(DropDownPlacementProperty); }
            set { SetValue(DropDownPlacementProperty, value); }
        }

        public bool IsDropDownOpenAllowed
        {
            get { return (bool)GetValue(IsDropDownOpenAllowedProperty); }
            set { SetValue(IsDropDownOpenAllowedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the button Content.
        /// This is a dependency property.
        /// </summary>
        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the style for the button (the "SplitButton" part).
        /// This is a dependency property.
        /// </summary>
        public Style SplitButtonStyle
        {
            get => (Style)GetValue(SplitButtonStyleProperty);
            set => SetValue(SplitButtonStyleProperty, value);
        }

        /// <summary>
        /// Gets or sets the template of the button Content.
        /// This is a dependency property.
        /// </summary>
        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the AdditionalContent of the SplitButton.
        /// This is a dependency property.
        /// </summary>
        public object AdditionalContent
        {
            get => GetValue(AdditionalContentProperty);
            set => SetValue(AdditionalContentProperty, value);
        }

        /// <summary>
        /// Gets or sets the template of the AdditionalContent of the SplitButton.
        /// This is a dependency property.
        /// </summary>
        public DataTemplate AdditionalContentTemplate
        {
            get => (DataTemplate)GetValue(AdditionalContentTemplateProperty);
            set => SetValue(AdditionalContentTemplateProperty, value);
        }

        /// <summary>
        /// Null until OnApplyTemplate finds the part.
        /// </summary>
        internal MSColorPalettes ColorPalettes => colorPalettes;

        #endregion


        #region Events

        /// <summary>
        /// Unhooks handlers from the old parts before looking up new ones. This way, applying a
        /// template again neither leaves handlers on discarded parts nor subscribes twice.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (ColorPalettes != null)
            {
                ColorPalettes.NoColorButtonClicked -= ColorPalettesNoColorButtonClicked;
                ColorPalettes.ItemClicked -= ColorPalettesItemClicked;
            }

            colorPalettes = GetTemplateChild("ColorPalettes") as MSColorPalettes;
            if (ColorPalettes != null)
            {
                ColorPalettes.NoColorButtonClicked += ColorPalettesNoColorButtonClicked;
                ColorPalettes.ItemClicked += ColorPalettesItemClicked;
            }


            // The casts bind these subscriptions to the DropDownOpened and DropDownClosed members
            // declared on DropDownButton, rather than to any member of the same name on
            // MSSplitButton.
            if (splitButton != null)
            {
                ((DropDownButton)splitButton).DropDownOpened -= SplitButtonDropDownOpened;
                ((DropDownButton)splitButton).DropDownClosed -= SplitButton_DropDownClosed;
                splitButton.Click -= SplitButtonClick;
            }

            // Hooks the new split button, if the template has one, the same way the old one was
            // unhooked above.
            splitButton = GetTemplateChild("SplitButton") as MSSplitButton;
            if (splitButton != null)
            {
                ((DropDownButton)splitButton).DropDownOpened += SplitButtonDropDownOpened;
                ((DropDownButton)splitButton).DropDownClosed += SplitButton_DropDownClosed;
                splitButton.Click += SplitButtonClick;
            }
        }


        /// <summary>
        /// Called for each SelectedColor change. Overrides should call the base to keep the event
        /// raised.
        /// </summary>
        protected virtual void OnSelectedColorChanged()
        {
            SelectedColorChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new MSColorPickerAutomationPeer(this);
        }

        /// <summary>
        /// The old value is a boxed Color, a struct, so it is never null and every change of
        /// SelectedColor reaches OnSelectedColorChanged. WPF calls this only when the value
        /// actually changes, so setting the same color again raises nothing.
        /// </summary>
        private static void OnSelectedColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var colorPicker = d as MSColorPicker;
            if (colorPicker != null)
            {
                if (e.OldValue != null)
                {
                    colorPicker.OnSelectedColorChanged();
                }
            }
        }

        /// <summary>
        /// This runs only on a real change of the flag, so true never attaches the handlers twice.
        /// False removes them, and removing handlers that were never added does nothing.
        /// </summary>
        private static void OnIsDropDownOpenAllowedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var colorPicker = d as MSColorPicker;
            if (colorPicker != null)
            {
                if (e.NewValue is bool && (bool)e.NewValue == true)
                {
                    colorPicker.PreviewMouseRightButtonUp += ColorPicker_PreviewMouseRightButtonUp;
                    colorPicker.PreviewMouseLeftButtonDown += ColorPicker_PreviewMouseLeftButtonDown;
                    colorPicker.PreviewMouseLeftButtonUp += ColorPicker_PreviewMouseLeftButtonUp;
                }
                else
                {
                    colorPicker.PreviewMouseRightButtonUp -= ColorPicker_PreviewMouseRightButtonUp;
                    colorPicker.PreviewMouseLeftButtonDown -= ColorPicker_PreviewMouseLeftButtonDown;
                    colorPicker.PreviewMouseLeftButtonUp -= ColorPicker_PreviewMouseLeftButtonUp;
                }
            }
        }

        /// <summary>
        /// Marks the right button release handled during tunnelling, so ordinary handlers inside
        /// the control never see it.
        /// </summary>
        private static void ColorPicker_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Toggles the drop-down on every left release while IsDropDownOpenAllowed is true. The
        /// target value is taken now, and focusing plus setting are queued at input priority, so
        /// they run after the current mouse event has finished routing. For example, with the
        /// drop-down closed, newVal is true and the queued work opens it.
        /// </summary>
        private static void ColorPicker_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var colorPicker = sender as MSColorPicker;
            if (colorPicker != null)
            {
                bool newVal = !colorPicker.IsDropDownOpen;
                colorPicker.Dispatcher.BeginInvoke(new Action(delegate
                {
                    Keyboard.Focus(colorPicker);
                    colorPicker.IsDropDownOpen = newVal;
                }), DispatcherPriority.Input);
            }
        }

        /// <summary>
        /// Handling the press on its way down keeps ordinary handlers on inner elements, such as
        /// the split button, from seeing it.
        /// </summary>
        private static void ColorPicker_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Runs Command after a split button click. A RoutedCommand is checked and executed against
        /// CommandTarget, or against this picker when none is set, while any other ICommand gets
        /// only CommandParameter. A null Command or a false CanExecute does nothing.
        /// </summary>
        private void ExecuteCommand()
        {
            RoutedCommand routedCommand = Command as RoutedCommand;
            if (routedCommand != null)
            {
                if (CommandCanExecute(routedCommand))
                {
                    routedCommand.Execute(CommandParameter, CommandTarget ?? this);
                }
            }
            else
            {
                ICommand command = Command;
                if (command != null && CommandCanExecute(command))
                {
                    command.Execute(CommandParameter);
                }
            }
        }

        private bool CommandCanExecute(ICommand command)
        {
            return command.CanExecute(CommandParameter);
        }

        /// <summary>
        /// Uses the same target fallback as ExecuteCommand, so the check and the execution route to
        /// the same element.
        /// </summary>
        private bool CommandCanExecute(RoutedCommand routedCommand)
        {
            return routedCommand.CanExecute(CommandParameter, CommandTarget ?? this);
        }

        /// <summary>
        /// Closes the drop-down after the no-color button is clicked, writing the property only
        /// when it is open.
        /// </summary>
        private void ColorPalettesNoColorButtonClicked(object sender, EventArgs e)
        {
            if (IsDropDownOpen)
            {
                IsDropDownOpen = false;
            }
        }

        /// <summary>
        /// Closes the drop-down after a palette item click, with the same open check as the
        /// no-color handler.
        /// </summary>
        private void ColorPalettesItemClicked(object sender, EventArgs e)
        {
            if (IsDropDownOpen)
            {
                IsDropDownOpen = false;
            }
        }

        /// <summary>
        /// Click handlers run before Command executes.
        /// </summary>
        private void SplitButtonClick(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(ClickEvent, this));

            ExecuteCommand();
        }

        /// <summary>
        /// Raises DropDownOpened first, then has the palettes refresh their recent custom colors
        /// for this opening.
        /// </summary>
        private void SplitButtonDropDownOpened(object sender, EventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(DropDownOpenedEvent, this));

            if (ColorPalettes != null)
                ColorPalettes.ShowRecentCustomColors();
        }

        private void SplitButton_DropDownClosed(object sender, EventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(DropDownClosedEvent, this));
        }

        /// <summary>
        /// While the drop-down is open, every key that bubbles up to the picker is marked handled,
        /// so it goes no further up the tree. When it is closed, keys pass through.
        /// </summary>
        private void MSColorPicker_KeyDown(object sender, KeyEventArgs e)
        {
            if (IsDropDownOpen)
            {
                e.Handled = true;
            }
        }
    }
}
