/*
 * Exposes commands, language lists and flags for a template to bind to, and carries no behaviour
 * of its own: nothing in the class reads these values or runs the commands.
 */
using MiraLor.ViewModels.Translation;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Mail.Wpf.Controls;

public class TranslateOptions : Control
{
    /// <summary>
    /// Every property here is registered with plain PropertyMetadata, so a change never triggers
    /// measure or arrange, and bindings to it are one-way unless the binding asks for more.
    /// </summary>
    public static readonly DependencyProperty TranslateCommandProperty =
        DependencyProperty.Register(nameof(TranslateCommand), typeof(ICommand), typeof(TranslateOptions), new PropertyMetadata(null));

    public static readonly DependencyProperty ToggleTranslateCommandProperty =
        DependencyProperty.Register(nameof(ToggleTranslateCommand), typeof(ICommand), typeof(TranslateOptions), new PropertyMetadata(null));

    public static readonly DependencyProperty ShowOriginalCommandProperty =
        DependencyProperty.Register(nameof(ShowOriginalCommand), typeof(ICommand), typeof(TranslateOptions), new PropertyMetadata(null));

    public static readonly DependencyProperty SelectLanguagesCommandProperty =
        DependencyProperty.Register(nameof(SelectLanguagesCommand), typeof(ICommand), typeof(TranslateOptions), new PropertyMetadata(null));

    public static readonly DependencyProperty OpenApplicationSettingsCommandProperty =
        DependencyProperty.Register(nameof(OpenApplicationSettingsCommand), typeof(ICommand), typeof(TranslateOptions), new PropertyMetadata(null));

    /// <summary>
    /// Accepts any sequence, or null, which is the default; the class never enumerates it.
    /// </summary>
    public static readonly DependencyProperty LanguagesSourceProperty =
        DependencyProperty.Register(nameof(LanguagesSource), typeof(IEnumerable), typeof(TranslateOptions), new PropertyMetadata(null));

    public static readonly DependencyProperty SelectedLanguagesSourceProperty =
        DependencyProperty.Register(nameof(SelectedLanguagesSource), typeof(IEnumerable), typeof(TranslateOptions), new PropertyMetadata(null));

    /// <summary>
    /// Despite its name, this property holds a TranslationLanguageViewModel object and not an id
    /// value; it defaults to null.
    /// </summary>
    public static readonly DependencyProperty SelectedLanguageIdProperty =
        DependencyProperty.Register(nameof(SelectedLanguageId), typeof(TranslationLanguageViewModel), typeof(TranslateOptions), new PropertyMetadata(null));

    /// <summary>
    /// Both flags start false until set or bound.
    /// </summary>
    public static readonly DependencyProperty IsTranslatedProperty =
        DependencyProperty.Register(nameof(IsTranslated), typeof(bool), typeof(TranslateOptions), new PropertyMetadata(false));

    public static readonly DependencyProperty IsPremiumProperty =
        DependencyProperty.Register(nameof(IsPremium), typeof(bool), typeof(TranslateOptions), new PropertyMetadata(false));

    public ICommand TranslateCommand
    {
        get => (ICommand)GetValue(TranslateCommandProperty);
        set => SetValue(TranslateCommandProperty, value);
    }

    public ICommand ToggleTranslateCommand
    {
        get => (ICommand)GetValue(ToggleTranslateCommandProperty);
        set => SetValue(ToggleTranslateCommandProperty, value);
    }

    public ICommand ShowOriginalCommand
    {
        get => (ICommand)GetValue(ShowOriginalCommandProperty);
        set => SetValue(ShowOriginalCommandProperty, value);
    }

    public ICommand SelectLanguagesCommand
    {
        get => (ICommand)GetValue(SelectLanguagesCommandProperty);
        set => SetValue(SelectLanguagesCommandProperty, value);
    }

    public ICommand OpenApplicationSettingsCommand
    {
        get => (ICommand)GetValue(OpenApplicationSettingsCommandProperty);
        set => SetValue(OpenApplicationSettingsCommandProperty, value);
    }

    public IEnumerable LanguagesSource
    {
        get => (IEnumerable)GetValue(LanguagesSourceProperty);
        set => SetValue(LanguagesSourceProperty, value);
    }

    public IEnumerable SelectedLanguagesSource
    {
        get => (IEnumerable)GetValue(SelectedLanguagesSourceProperty);
        set => SetValue(SelectedLanguagesSourceProperty, value);
    }

    /// <summary>
    /// Typed as TranslationLanguageViewModel, so binding it to a value of any other type fails.
    /// </summary>
    public TranslationLanguageViewModel SelectedLanguageId
    {
        get => (TranslationLanguageViewModel)GetValue(SelectedLanguageIdProperty);
        set => SetValue(SelectedLanguageIdProperty, value);
    }

    public bool IsTranslated
    {
        get => (bool)GetValue(IsTranslatedProperty);
        set => SetValue(IsTranslatedProperty, value);
    }

    public bool IsPremium
    {
        get => (bool)GetValue(IsPremiumProperty);
        set => SetValue(IsPremiumProperty, value);
    }
}
