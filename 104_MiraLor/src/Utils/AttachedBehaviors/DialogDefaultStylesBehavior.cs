/*
 * Provides an opt-in attached property that, once set to true on an OfficeSuiteDialogWindow,
 * merges a shared dialog-controls style dictionary into the window's resources when it loads. The
 * merge waits for the Loaded event, and the handler removes itself after the first load.
 */
using QuareFen.Wpf.Dialogs;
using System;
using System.Windows;

namespace MiraLor.Utils.AttachedBehaviors
{
    public static class DialogDefaultStylesBehavior
    {
        private const string DefaultStylesPath = "pack://application:,,,/commonDotNet;component/Themes/DialogControlsDefaultStyles.xaml";

        public static readonly DependencyProperty IsEnabledProperty 
            = DependencyProperty.RegisterAttached(
            "IsEnabled",
            typeof(bool),
            typeof(DialogDefaultStylesBehavior),
            new PropertyMetadata(false, OnIsEnabledChanged));

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        /// <summary>
        /// Only a change to true on a dialog window subscribes to Loaded. Setting the property back
        /// to false does not unsubscribe, and other element types are ignored.
        /// </summary>
        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is OfficeSuiteDialogWindow window && (bool)e.NewValue)
            {
                window.Loaded += Dialog_Loaded;
            }
        }

        private static void Dialog_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is OfficeSuiteDialogWindow window)
            {
                window.Loaded -= Dialog_Loaded;

                ResourceDictionary defaultStylesDictionary = new ResourceDictionary();
                // An absolute pack URI is used so the dictionary resolves from the named assembly
                // wherever the window is defined.
                defaultStylesDictionary.Source = new Uri(DefaultStylesPath, UriKind.Absolute);

                // The dictionary is appended last among the merged dictionaries, so its styles win
                // over earlier merged entries with the same keys.
                window.Resources.MergedDictionaries.Add(defaultStylesDictionary);
            }
        }
    }
}
