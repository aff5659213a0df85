/*
 * Defines a templated WPF control that exposes skip and install commands, a subtitle and
 * release-notes text as dependency properties. A style or template can bind to these values, and a
 * view model can supply them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor.AutoUpdate.UI
{
    public class ReleaseNotesControl : Control
    {
        /// <summary>
        /// Each property is registered without metadata, so it defaults to null and has no change
        /// callback. The CLR wrappers below only forward to GetValue and SetValue, so bindings and
        /// templates that go straight to the dependency property see the same value.
        /// </summary>
        public static readonly DependencyProperty SkipCommandProperty =
            DependencyProperty.Register(nameof(SkipCommand), typeof(ICommand), typeof(ReleaseNotesControl));

        public static readonly DependencyProperty InstallCommandProperty =
            DependencyProperty.Register(nameof(InstallCommand), typeof(ICommand), typeof(ReleaseNotesControl));

        public static readonly DependencyProperty SubtitleProperty =
            DependencyProperty.Register(nameof(Subtitle), typeof(string), typeof(ReleaseNotesControl));

        public static readonly DependencyProperty ReleaseNotesProperty =
            DependencyProperty.Register(nameof(ReleaseNotes), typeof(string), typeof(ReleaseNotesControl));

        public ICommand SkipCommand
        {
            get => (ICommand)GetValue(SkipCommandProperty);
            set => SetValue(SkipCommandProperty, value);
        }

        public ICommand InstallCommand
        {
            get => (ICommand)GetValue(InstallCommandProperty);
            set => SetValue(InstallCommandProperty, value);
        }

        public string Subtitle
        {
            get => (string)GetValue(SubtitleProperty);
            set => SetValue(SubtitleProperty, value);
        }

        public string ReleaseNotes
        {
            get => (string)GetValue(ReleaseNotesProperty);
            set => SetValue(ReleaseNotesProperty, value);
        }
    }
}
