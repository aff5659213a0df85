using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Telerik.Windows.Controls;

namespace MiraLor
{
    /// <summary>
    /// View with dependency properties for print settings and preview ui components.
    /// </summary>
    public class PrintControl : Control
    {
        /// <summary>
        /// Both are typed object so any settings or preview content can be hosted, and neither has
        /// a default value.
        /// </summary>
        public static readonly DependencyProperty PrintSettingsProperty =
            DependencyProperty.Register("PrintSettings", typeof(object), typeof(PrintControl));
        public static readonly DependencyProperty PrintPreviewProperty =
            DependencyProperty.Register("PrintPreview", typeof(object), typeof(PrintControl));

        /// <summary>
        /// Defaults to zero on all sides.
        /// </summary>
        public static readonly DependencyProperty PrintSettingsPaddingProperty =
            DependencyProperty.Register("PrintSettingsPadding", typeof(Thickness),
                typeof(PrintControl), new PropertyMetadata(new Thickness(0, 0, 0, 0)));

        /// <summary>
        /// Determines the DefaultStyleKey for PrintControl.
        /// </summary>
        static PrintControl()
        {
            // Without this override the control would use the Control base style and render no
            // template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PrintControl),
                new FrameworkPropertyMetadata(typeof(PrintControl)));
        }

        public Thickness PrintSettingsPadding
        {
            get => (Thickness)GetValue(PrintSettingsPaddingProperty);
            set => SetValue(PrintSettingsPaddingProperty, value);
        }

        public object PrintSettings
        {
            get => GetValue(PrintSettingsProperty);
            set => SetValue(PrintSettingsProperty, value);
        }

        public object PrintPreview
        {
            get => GetValue(PrintPreviewProperty);
            set => SetValue(PrintPreviewProperty, value);
        }
    }

    /// <summary>
    /// This class represents a ComboBox with a Footer ControlTemplate like a Button.
    /// </summary>
    public class ButtonFooterComboBox : FooterComboBox
    {
        /// <summary>
        /// These pass null metadata, so defaults come from the type: null for references and zero
        /// Thickness for margins.
        /// </summary>
        public static readonly DependencyProperty FooterTextProperty =
            DependencyProperty.Register(nameof(FooterText), typeof(string), typeof(ButtonFooterComboBox), null);

        public static readonly DependencyProperty FooterParameterProperty =
            DependencyProperty.Register(nameof(FooterParameter), typeof(object), typeof(ButtonFooterComboBox), null);

        public static readonly DependencyProperty FooterSeparatorMarginProperty =
            DependencyProperty.Register(nameof(FooterSeparatorMargin), typeof(Thickness), typeof(ButtonFooterComboBox),
                null);

        public static readonly DependencyProperty FooterItemPaddingProperty =
            DependencyProperty.Register(nameof(FooterItemPadding), typeof(Thickness), typeof(ButtonFooterComboBox), null);

        public static readonly DependencyProperty FooterCommandProperty =
            DependencyProperty.Register(nameof(FooterCommand), typeof(ICommand), typeof(ButtonFooterComboBox), null);

        /// <summary>
        /// Constractor of ButtonFooterComboBox. Sets the DefaultStyleKey.
        /// </summary>
        public ButtonFooterComboBox()
        {
            // Overrides the key set by the FooterComboBox constructor, which runs first, so this
            // type gets its own style.
            DefaultStyleKey = typeof(ButtonFooterComboBox);
        }

        /// <summary>
        /// Text displayed in footer.
        /// </summary>
        public string FooterText
        {
            get => (string)GetValue(FooterTextProperty);
            set => SetValue(FooterTextProperty, value);
        }

        /// <summary>
        /// Parameter to be used by command bound to footer.
        /// </summary>
        public object FooterParameter
        {
            get => GetValue(FooterParameterProperty);
            set => SetValue(FooterParameterProperty, value);
        }

        /// <summary>
        /// Thickness between the footer separator and the Footer.
        /// </summary>
        public Thickness FooterSeparatorMargin
        {
            get => (Thickness)GetValue(FooterSeparatorMarginProperty);
            set => SetValue(FooterSeparatorMarginProperty, value);
        }

        /// <summary>
        /// Thickness of the footer item padding.
        /// </summary>
        public Thickness FooterItemPadding
        {
            get => (Thickness)GetValue(FooterItemPaddingProperty);
            set => SetValue(FooterItemPaddingProperty, value);
        }

        /// <summary>
        /// Command bound to footer to be executed on click.
        /// </summary>
        public ICommand FooterCommand
        {
            get => (ICommand)GetValue(FooterCommandProperty);
            set => SetValue(FooterCommandProperty, value);
        }
    }

    /// <summary>
    /// This class represents a ComboBox with a Footer ControlTemplate that allows keyboard navigation.
    /// </summary>
    public class FooterComboBox : ComboBox
    {
        /// <summary>
        /// Set only in OnApplyTemplate; the handlers below assume it is not null.
        /// </summary>
        ContentControl _footer = null;
        
        private System.Windows.Controls.Primitives.Popup _popUp;

        public static readonly DependencyProperty FooterTemplateProperty =
            DependencyProperty.Register(nameof(FooterTemplate), typeof(ControlTemplate), typeof(FooterComboBox), null);
        
        /// <summary>
        /// Constractor of FooterComboBox. Sets the DefaultStyleKey.
        /// </summary>
        public FooterComboBox()
        {
            DefaultStyleKey = typeof(FooterComboBox);
        }

        /// <summary>
        /// Content to be displayed in the Footer
        /// </summary>
        public ControlTemplate FooterTemplate
        {
            get => (ControlTemplate)GetValue(FooterTemplateProperty);
            set => SetValue(FooterTemplateProperty, value);
        }

        /// <summary>
        /// Apply the template and set a MouseLeftButtonUp handler for the Footer.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
            // A template without a PART_Popup leaves this null, and OnPreviewKeyDown then throws
            // when the drop-down is open.
            _popUp = GetTemplateChild("PART_Popup") as System.Windows.Controls.Primitives.Popup;
            _footer = GetTemplateChild("PART_Footer") as ContentControl;
            // A template without a PART_Footer ContentControl makes this throw. Applying the
            // template again adds the handlers again on a new footer without removing them from
            // the old one.
            _footer.PreviewMouseLeftButtonUp += Footer_PreviewMouseLeftButtonUp;
            _footer.MouseEnter += FooterMouseEnter;
        }

        /// <summary>
        /// Changes the keyboard focus between the items and the footer.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Only intercepts keys while focus is inside the open popup, so the closed combo box
            // keeps its normal key handling.
            if (IsDropDownOpen && _popUp.IsKeyboardFocusWithin)
            {
                // Shift is read from the keyboard state because Key.Tab alone does not tell
                // forward from backward.
                if (e.Key == Key.Up || e.Key == Key.Left || (e.Key == Key.Tab && 
                    (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))) 
                {
                    TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Previous);
                    ChangeFocus(request);
                    // Marking the event handled stops ComboBox from also moving the selection,
                    // which would fight with the focus move.
                    e.Handled = true;
                }
                else if (e.Key == Key.Down || e.Key == Key.Right || e.Key == Key.Tab)
                {
                    // Plain Tab lands here only after the Shift check above, so Tab moves forward
                    // and Shift+Tab moves back.
                    TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Next);
                    ChangeFocus(request);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Moves the keyboard focus to the footer when mouse enters.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void FooterMouseEnter(object sender, MouseEventArgs e)
        {
            // Focuses the first focusable descendant so that hovering and keyboard focus agree; if
            // none is focusable nothing happens.
            _footer.ChildrenOfType<FrameworkElement>().FirstOrDefault(element => element.Focusable)?.Focus();
        }

        /// <summary>
        /// Keyboard navigation
        /// </summary>
        /// <param name="direction">Next if moving downwards and Previous if moving upwards.</param>
        void ChangeFocus(TraversalRequest direction)
        {
            (Keyboard.FocusedElement as UIElement)?.MoveFocus(direction);
        }

        /// <summary>
        /// Preview handler, so it runs before the footer content handles the click.
        /// </summary>
        void Footer_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Closing is deferred so that the click can finish and any footer command can run
            // before the popup is torn down.
            Dispatcher.BeginInvoke(new Action(
                    () => { IsDropDownOpen = false; }));
        }
    }
}
