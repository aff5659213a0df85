/*
 * Attached properties that give a list item a lazily built tooltip; enabling IsEnabled hooks
 * ToolTipOpening and MouseLeave on the element. On opening, the attached ToolTip value is set to a
 * loading text at once. It is then replaced asynchronously by text naming the message's folder, or
 * by the view model itself for a group. On mouse leave, the element's ToolTip is closed and its
 * placement target reset.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Wpf.ViewModels;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MiraLor.Localization;
using CommonServiceLocator;

namespace OfficeSuite.Mail.Wpf.Behaviors
{
    public class ListBoxItemToolTipBehavior
    {
        private const string defaultToolTipMessage = "Loading...";
        /// <summary>
        /// Both services are resolved in static initializers, so the service locator must be
        /// configured before this class is first used.
        /// </summary>
        private static readonly ILogger logger = ServiceLocator.Current.GetInstance<ILogger>();
        private static readonly ILocalization localization = ServiceLocator.Current.GetInstance<ILocalization>();

        #region IsEnabled Attached Property

        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached(
            "IsEnabled", 
            typeof(bool), 
            typeof(ListBoxItemToolTipBehavior), 
            new PropertyMetadata(false, OnIsEnabledPropertyChanged));

        public static void SetIsEnabled(FrameworkElement element, bool value)
        {
            element.SetValue(IsEnabledProperty, value);
        }

        public static bool GetIsEnabled(FrameworkElement element)
        {
            return (bool) element.GetValue(IsEnabledProperty);
        }

        private static void OnIsEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != e.OldValue)
            {
                bool value = (bool) e.NewValue;
                FrameworkElement element = d as FrameworkElement;

                // Disabling removes the same static handlers, so toggling on and off does not
                // stack subscriptions.
                if (value)
                {
                    element.MouseLeave += Element_MouseLeave;
                    element.ToolTipOpening += Element_ToolTipOpening;
                }
                else
                {
                    element.MouseLeave -= Element_MouseLeave;
                    element.ToolTipOpening -= Element_ToolTipOpening;
                }
            }
        }

        #endregion IsEnabled Attached Property

        #region ToolTip Attached Property

        /// <summary>
        /// Holds the tooltip content produced by this behavior; it is separate from
        /// FrameworkElement.ToolTip, which Element_MouseLeave works on.
        /// </summary>
        public static readonly DependencyProperty ToolTipProperty = DependencyProperty.RegisterAttached(
            "ToolTip", 
            typeof(object), 
            typeof(ListBoxItemToolTipBehavior), 
            new PropertyMetadata(null, OnToolTipPropertyChanged));

        public static void SetToolTip(FrameworkElement element, object value)
        {
            element.SetValue(ToolTipProperty, value);
        }

        public static object GetToolTip(FrameworkElement element)
        {
            return element.GetValue(ToolTipProperty);
        }

        private static void OnToolTipPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion ToolTip Attached Property

        private static void Element_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            var element = sender as FrameworkElement;
            // The placeholder is set before the async lookup so something shows immediately;
            // elements whose DataContext is not a message summary keep it.
            SetToolTip(element, defaultToolTipMessage);

            if (element?.DataContext is MailMessageSummaryViewModel mailMessageSummaryViewModel)
            {
                // The task is handed to Forget with the logger rather than awaited, so the opening
                // event is not held up.
                UpdateToolTip(element, mailMessageSummaryViewModel).Forget(logger);
            }
        }

        private static async Task UpdateToolTip(FrameworkElement element, MailMessageSummaryViewModel viewModel)
        {
            object tooltip = null;

            // Single messages get the localized format filled with the folder name; groups use the
            // view model itself as the content.
            if (!viewModel.IsGroup)
            {
                string folderName = await viewModel.GetFolderNameAsync();
                tooltip = string.Format(localization.Localize("OSM_MailMessageTooltipFormat"), folderName);
            }
            else
            {
                tooltip = viewModel;
            }

            SetToolTip(element, tooltip ?? defaultToolTipMessage);
        }

        private static void Element_MouseLeave(object sender, MouseEventArgs e)
        {
            var element = sender as FrameworkElement;
            ((ToolTip)element.ToolTip).IsOpen = false;
            ((ToolTip)element.ToolTip).PlacementTarget = element;
        }
    }
}
