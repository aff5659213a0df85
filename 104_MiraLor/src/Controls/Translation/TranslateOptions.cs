using OfficeSuite.Translation;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor.Controls.Translation
{
    /// <summary>
    /// Custom control for translation options with a dropdown menu.
    /// </summary>
    public class TranslateOptions : Control
    {
        //Custom selectedlanguages source, so that i control commands invocation better.
        public IEnumerable SelectedLanguagesSource
        {
            // The template binds to this list instead of the view model's own collection, so the
            // control decides when the commands run.
            get => (IEnumerable)GetValue(SelectedLanguagesSourceProperty);
            set => SetValue(SelectedLanguagesSourceProperty, value);
        }

        // Using a DependencyProperty as the backing store for SelectedLanguagesSource
        public static readonly DependencyProperty SelectedLanguagesSourceProperty =
            DependencyProperty.Register(
                nameof(SelectedLanguagesSource),
                typeof(IEnumerable),
                typeof(TranslateOptions),
                new PropertyMetadata(null));

        // Command property for custom commands defined in the ViewModel
        public ICommand SelectLanguagesCommand
        {
            get => (ICommand)GetValue(SelectLanguagesCommandProperty);
            set => SetValue(SelectLanguagesCommandProperty, value);
        }

        public static readonly DependencyProperty SelectLanguagesCommandProperty =
            DependencyProperty.Register(
                nameof(SelectLanguagesCommand),
                typeof(ICommand),
                typeof(TranslateOptions),
                new PropertyMetadata(null));

        // Command property for custom commands defined in the ViewModel
        public ICommand TranslateCommand
        {
            get => (ICommand)GetValue(TranslateCommandProperty);
            set => SetValue(TranslateCommandProperty, value);
        }

        public static readonly DependencyProperty TranslateCommandProperty =
            DependencyProperty.Register(
                nameof(TranslateCommand),
                typeof(ICommand),
                typeof(TranslateOptions),
                new PropertyMetadata(null));

        public object SelectedLanguage
        {
            get => GetValue(SelectedLanguageProperty);
            set => SetValue(SelectedLanguageProperty, value);
        }

        /// <summary>
        /// Registered as Language although the wrapper is typed object; a value of another type is
        /// rejected by the property system.
        /// </summary>
        public static readonly DependencyProperty SelectedLanguageProperty =
            DependencyProperty.Register(
                nameof(SelectedLanguage),
                typeof(Language),
                typeof(TranslateOptions),
                new PropertyMetadata(null));

        //Is translated binding.
        public bool IsTranslated
        {
            get { return (bool)GetValue(IsTranslatedProperty); }
            set { SetValue(IsTranslatedProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsTranslated.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsTranslatedProperty =
            DependencyProperty.Register(nameof(IsTranslated), typeof(bool), typeof(TranslateOptions), new PropertyMetadata(true));

        //this is done because it's a custom control made for dropdown menu
        static TranslateOptions()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TranslateOptions),
                new FrameworkPropertyMetadata(typeof(TranslateOptions)));
        }
    }
}
