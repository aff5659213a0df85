/*
 * Marks the template part named Content, a RadMenuItem header, as current while this item holds
 * keyboard focus. OnApplyTemplate looks up that part and subscribes the handlers only if it finds
 * it, so the handlers never see a null header. Arrow, Tab and Escape keys or hiding clear
 * IsCurrent. Return moves focus to a current but unfocused header.
 */
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace MiraLor.Controls
{
    public class SplitRadMenuItem : RadMenuItem
    {
        /// <summary>
        /// Defaults to false, and nothing in this class reads it.
        /// </summary>
        public static readonly DependencyProperty IsCheckableProperty = DependencyProperty.Register("IsCheckable", typeof(bool), typeof(SplitRadMenuItem), new PropertyMetadata(false));

        public bool IsCheckable
        {
            get { return (bool)GetValue(IsCheckableProperty); }
            set { SetValue(IsCheckableProperty, value); }
        }

        RadMenuItem headerItem;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            RadMenuItem item = GetTemplateChild("Content") as RadMenuItem;

            if (item != null)
            {
                headerItem = item;
                
                this.GotKeyboardFocus += Item_GotKeyboardFocus;
                this.PreviewKeyDown += Item_PreviewKeyDown;
                this.IsVisibleChanged += Item_IsVisibleChanged;
            }
        }

        private void Item_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
            {
                headerItem.IsCurrent = false;
            }
        }

        private void Item_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The handlers are subscribed on this control, so sender is the outer item and not the
            // header, and item.IsFocused tests the outer item.
            RadMenuItem item = sender as RadMenuItem;

            if(e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Tab || e.Key == Key.Escape)
            {
                headerItem.IsCurrent = false;
            }
            else if(e.Key == Key.Return && headerItem.IsCurrent && !headerItem.IsFocused && item.IsFocused)
            {
                headerItem.Focus();
            }
        }

        private void Item_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            headerItem.IsCurrent = true;
        }
    }
}
