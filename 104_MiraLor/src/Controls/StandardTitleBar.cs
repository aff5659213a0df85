/*
 * Provides a window title bar whose template supplies named button parts and a system-menu
 * element. OnApplyTemplate collects whichever of those buttons the template defines. The
 * HideInactiveButtons handler later collapses the minimize and maximize buttons through that
 * collection, or clears their visibility, waiting for Loaded if the control is not loaded yet. The
 * system-menu element closes the window on a left double-click and otherwise opens the system
 * menu, at the mouse position for other buttons. The parent window comes from an attached
 * property, and the hide logic needs it to be an OfficeSuiteWindow.
 */
using QuareFen;
using QuareFen.Wpf.Windows;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor.Controls
{
    public class StandardTitleBar : ContentControl
    {
        /// <summary>
        /// Each value maps to a template part name in buttonsParts.
        /// </summary>
        private enum ButtonType
        {
            FullScreenButton,
            ReverseFullScreenButton,
            MinimizeButton,
            MaximizeButton,
            ReverseMaximizeButton,
            CloseButton
        }

        public static readonly DependencyProperty IsFullScreenSupportedProperty = DependencyProperty.Register(nameof(IsFullScreenSupported), typeof(bool), typeof(StandardTitleBar), new PropertyMetadata(true));
        public static readonly DependencyProperty CloseButtonStyleProperty = DependencyProperty.Register(nameof(CloseButtonStyle), typeof(Style), typeof(StandardTitleBar));
        public static readonly DependencyProperty MinimizeButtonStyleProperty = DependencyProperty.Register(nameof(MinimizeButtonStyle), typeof(Style), typeof(StandardTitleBar));
        /// <summary>
        /// Attached so any element can carry its ChromeWindow; the hide logic reads it from the
        /// title bar itself.
        /// </summary>
        public static readonly DependencyProperty ParentWindowProperty = DependencyProperty.RegisterAttached("ParentWindow", typeof(ChromeWindow), typeof(StandardTitleBar));
        public static readonly DependencyProperty WindowButtonsContentProperty = DependencyProperty.Register(nameof(WindowButtonsContent), typeof(object), typeof(ContentControl));
        /// <summary>
        /// Defaults to false, and every change goes through OnHideInactiveButtonsPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty HideInactiveButtonsProperty = DependencyProperty.Register(nameof(HideInactiveButtons), typeof(bool), typeof(StandardTitleBar), new PropertyMetadata(false, OnHideInactiveButtonsPropertyChanged));

        /// <summary>
        /// OnApplyTemplate looks up these part names; a name the template lacks, or one that is not
        /// a Button, is left out of parts.
        /// </summary>
        private static Dictionary<ButtonType, string> buttonsParts = new Dictionary<ButtonType, string>()
        {
            { ButtonType.FullScreenButton, "PART_FullScreenButton" },
            { ButtonType.ReverseFullScreenButton, "PART_ReverseFullScreenButton" },
            { ButtonType.MinimizeButton, "PART_MinimizeButton" },
            { ButtonType.MaximizeButton, "PART_MaximizeButton" },
            { ButtonType.ReverseMaximizeButton, "PART_ReverseMaximizeButton" },
            { ButtonType.CloseButton, "PART_CloseButton" }
        };

        private FrameworkElement? sysMenuElement;

        public bool HideInactiveButtons
        {
            get { return (bool)this.GetValue(StandardTitleBar.HideInactiveButtonsProperty); }
            set { this.SetValue(StandardTitleBar.HideInactiveButtonsProperty, value); }
        }

        public bool IsFullScreenSupported
        {
            get { return (bool)this.GetValue(StandardTitleBar.IsFullScreenSupportedProperty); }
            set { this.SetValue(StandardTitleBar.IsFullScreenSupportedProperty, value); }
        }

        public Style? CloseButtonStyle
        {
            get { return (Style)this.GetValue(StandardTitleBar.CloseButtonStyleProperty); }
            set { this.SetValue(StandardTitleBar.CloseButtonStyleProperty, value); }
        }
        
        public Style? MinimizeButtonStyle
        {
            get { return (Style)this.GetValue(StandardTitleBar.MinimizeButtonStyleProperty); }
            set { this.SetValue(StandardTitleBar.MinimizeButtonStyleProperty, value); }
        }

        [Bindable(true)]
        public object? WindowButtonsContent
        {
            get { return this.GetValue(StandardTitleBar.WindowButtonsContentProperty); }
            set { this.SetValue(StandardTitleBar.WindowButtonsContentProperty, value); }
        }

        public static void SetParentWindow(UIElement element, ChromeWindow value)
        {
            element.SetValue(StandardTitleBar.ParentWindowProperty, value);
        }

        public static ChromeWindow GetParentWindow(UIElement element)
        {
            return (ChromeWindow)element.GetValue(StandardTitleBar.ParentWindowProperty);
        }

        /// <summary>
        /// Holds the buttons found in the current template. Both visibility helpers skip any button
        /// type that is absent here.
        /// </summary>
        private Dictionary<ButtonType, Button> parts = new Dictionary<ButtonType, Button>();

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Clearing first keeps buttons from an earlier template from staying mapped after the
            // template changes.
            parts.Clear();
            foreach (var key in buttonsParts.Keys)
            {
                if (this.GetTemplateChild(buttonsParts[key]) is Button buttonPart)
                {
                    parts.Add(key, buttonPart);
                }
            }

            this.sysMenuElement = this.GetTemplateChild("PART_SysMenu") as FrameworkElement;
            if (this.sysMenuElement != null)
            {
                this.sysMenuElement.MouseLeftButtonDown += SysMenuElement_MouseButtonDown;
                this.sysMenuElement.MouseRightButtonDown += SysMenuElement_MouseButtonDown;
            }
        }

        private static void OnHideInactiveButtonsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is StandardTitleBar titleBarControl)
            {
                // When the property is set before the control loads, for example in XAML, the
                // action runs once on the first Loaded event.
                titleBarControl.ExecuteIfLoadedOrDeferExecutionUntilLoaded(() =>
                {
                    if (titleBarControl != null)
                    {
                        // On true, the buttons are collapsed only when the parent window's styles
                        // lack MaximizeBoxVisible; otherwise nothing changes. The parent must be
                        // an OfficeSuiteWindow, because a null or different window makes the cast
                        // yield null and the member access throw.
                        if ((bool)e.NewValue)
                        {
                            //CE-15631: Hide maximize/minimize buttons if the window style doesn't support maximize
                            if (!((GetParentWindow(titleBarControl) as OfficeSuiteWindow)!.ChromeWindowStyles).HasFlag(ChromeWindowStyles.MaximizeBoxVisible))
                            {
                                titleBarControl.SetVisibilityToCollapsed(ButtonType.MinimizeButton);
                                titleBarControl.SetVisibilityToCollapsed(ButtonType.MaximizeButton);

                                return;
                            }
                        }
                        else
                        {
                            // ClearValue drops the local value, so visibility falls back to what
                            // styles or the template supply.
                            titleBarControl.ResetVisibility(ButtonType.MinimizeButton);
                            titleBarControl.ResetVisibility(ButtonType.MaximizeButton);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// The left and right button-down events on the system-menu element both route here.
        /// </summary>
        private void SysMenuElement_MouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            Window window = System.Windows.Window.GetWindow(this);

            if (window != null)
            {
                // A left double-click closes the window and skips showing the menu.
                if (e.ClickCount == 2 && e.LeftButton == MouseButtonState.Pressed)
                {
                    SystemCommands.CloseWindow(window);
                    return;
                }

                // A single left click passes no position. A right click passes the mouse position
                // relative to the window, so the menu opens at the pointer.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    ChromeWindowCommands.ShowSystemMenu.Execute(null, this);
                }
                else
                {
                    ChromeWindowCommands.ShowSystemMenu.Execute(e.GetPosition(window), this);
                }
            }
        }

        private void ExecuteIfLoadedOrDeferExecutionUntilLoaded(Action action)
        {
            if (this.IsLoaded)
            {
                action.Invoke();
            }
            else
            {
                // The handler is declared null first so the lambda can refer to itself when it
                // unsubscribes.
                RoutedEventHandler? eventHandler = null;
                eventHandler = (s, e) =>
                {
                    // Unsubscribing before invoking makes the action run only once, even if Loaded
                    // fires again later.
                    this.Loaded -= eventHandler;
                    action.Invoke();
                };

                this.Loaded += eventHandler;
            }
        }

        private void SetVisibilityToCollapsed(ButtonType buttonType)
        {
            if (parts.ContainsKey(buttonType))
            {
                // SetCurrentValue changes the value without replacing any binding on Visibility.
                parts[buttonType].SetCurrentValue(Button.VisibilityProperty, Visibility.Collapsed);
            }
        }
 
        private void ResetVisibility(ButtonType buttonType)
        {
            if (parts.ContainsKey(buttonType))
            {
                parts[buttonType].ClearValue(Button.VisibilityProperty);
            }
        }
    }
}
