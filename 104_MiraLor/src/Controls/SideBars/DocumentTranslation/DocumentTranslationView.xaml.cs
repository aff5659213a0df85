/*
 * WPF side-bar control that starts a document translation from the view model held in its
 * DataContext. When the control has loaded, it asks that view model to fill in its supported
 * languages. The Translate button passes the view model, the bound UserProvider and the owning
 * window to TranslateUtils.TranslateWithDialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;

using QuareFen.BrivoVia;

using MiraLor.Dialogs.Utils;
using MiraLor.ViewModels.Translation;

namespace MiraLor.Controls.SideBars.DocumentTranslation
{
    public partial class DocumentTranslationView : UserControl
    {
        /// <summary>
        /// Registered as a dependency property so it can be bound in XAML; no metadata is given, so
        /// it stays null until something sets it.
        /// </summary>
        public static readonly DependencyProperty UserProviderProperty =
            DependencyProperty.Register(nameof(UserProvider), typeof(IUserProvider), typeof(DocumentTranslationView));

        public DocumentTranslationView()
        {
            InitializeComponent();
            Loaded += DocumentTranslationView_Loaded;
        }

        public IUserProvider UserProvider
        {
            get => (IUserProvider)GetValue(UserProviderProperty);
            set => SetValue(UserProviderProperty, value);
        }

        /// <summary>
        /// Null whenever the DataContext is missing or is another type, which makes both handlers
        /// do nothing.
        /// </summary>
        private DocumentTranslationViewModel VM => DataContext as DocumentTranslationViewModel;

        private void DocumentTranslationView_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on Loaded rather than in the constructor; the call is not awaited and cannot be
            // cancelled from here.
            VM?.InitializeSupportedLanguages(CancellationToken.None);
        }

        private async void Button_Translate_Click(object sender, RoutedEventArgs e)
        {
            // Comparing with true covers both a null view model and CanTranslate being false.
            if (VM?.CanTranslate != true)
                return;

            await TranslateUtils.TranslateWithDialog(
                VM,
                UserProvider,
                Window.GetWindow(this),
                translationOperationType: TranslationOperationType.Translate);
        }
    }
}
