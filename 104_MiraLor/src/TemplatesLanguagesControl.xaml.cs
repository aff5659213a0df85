/*
 * Code-behind for a WPF user control that exposes the available languages, the selected language
 * and a command for changing the selection as dependency properties, so a host can set each one
 * through data binding. The CLR properties only wrap GetValue and SetValue. None is registered
 * with metadata, so each defaults to null and has no change callback or coercion, and the control
 * does no work of its own when a value changes.
 */
using System.Collections;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace MiraLor
{
    /// <summary>
    /// A template languages control.
    /// </summary>
    public partial class TemplatesLanguagesControl : UserControl
    {
        /// <summary>
        /// Initialize a new instance of TemplateLanguagesControl.
        /// </summary>
        public TemplatesLanguagesControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The SelectedLanguage dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedLanguageProperty = DependencyProperty.Register(
            nameof(SelectedLanguage),
            typeof(object),
            typeof(TemplatesLanguagesControl));

        /// <summary>
        /// Typed as object so it can hold an item of any kind from Languages; nothing here ties
        /// this value to that collection.
        /// </summary>
        public object SelectedLanguage
        {
            get => GetValue(SelectedLanguageProperty);
            set => SetValue(SelectedLanguageProperty, value);
        }

        /// <summary>
        /// The Languages dependency property.
        /// </summary>
        public static readonly DependencyProperty LanguagesProperty = DependencyProperty.Register(
            nameof(Languages),
            typeof(IEnumerable),
            typeof(TemplatesLanguagesControl));

        public IEnumerable Languages
        {
            get => (IEnumerable)GetValue(LanguagesProperty);
            set => SetValue(LanguagesProperty, value);
        }

        /// <summary>
        /// The ChangeSelectedLanguageCommand dependency property.
        /// </summary>
        public static readonly DependencyProperty ChangeSelectedLanguageCommandProperty = DependencyProperty.Register(
            nameof(ChangeSelectedLanguageCommand),
            typeof(ICommand),
            typeof(TemplatesLanguagesControl));

        public ICommand ChangeSelectedLanguageCommand
        {
            get { return (ICommand)GetValue(ChangeSelectedLanguageCommandProperty); }
            set { SetValue(ChangeSelectedLanguageCommandProperty, value); }
        }
    }
}
