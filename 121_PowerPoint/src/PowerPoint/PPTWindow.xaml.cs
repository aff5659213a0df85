using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using MiraLor;
using MiraLor.Commands;
using MiraLor.ResourceManagement;
using QuareFen.Logging;
using OfficeSuite.Localization;
using PowerPoint.Utils;
using PowerPoint.ViewModel.FileMenu;

namespace PowerPoint
{
    /// <summary>
    /// The presentations program's main window: the ribbon (PPTRibbon) over the slide area (PPTViewer: the thumbnails,
    /// the current slide and its notes), both on the document's presentation (PowerPointViewModel). It opens the find and
    /// replace dialog, the go-to-page dialog and the slide show, and shows the file menu of 121's FileMenuViewModel; its
    /// file commands are MSWindow's.
    /// </summary>
    public partial class PPTWindow : MSWindow
    {
        public static readonly RoutedUICommand SlideShowFromBeginning = new RoutedUICommand("From Beginning", nameof(SlideShowFromBeginning), typeof(PPTWindow),
            new InputGestureCollection { new KeyGesture(Key.F5) });

        public static readonly RoutedUICommand SlideShowFromCurrentSlide = new RoutedUICommand("From Current Slide", nameof(SlideShowFromCurrentSlide), typeof(PPTWindow),
            new InputGestureCollection { new KeyGesture(Key.F5, ModifierKeys.Shift) });

        private FindDialog findDialog;

        public PPTWindow()
        {
            InitializeComponent();
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Find, (s, e) => ShowFindDialog(false), (s, e) => e.CanExecute = Presentation?.CanFind == true));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Replace, (s, e) => ShowFindDialog(true), (s, e) => e.CanExecute = Presentation?.CanReplace == true));
            CommandBindings.Add(new CommandBinding(NavigationCommands.GoToPage, GoToPageExecuted, (s, e) => e.CanExecute = Presentation?.Loaded == true));
            CommandBindings.Add(new CommandBinding(SlideShowFromBeginning, (s, e) => StartSlideShow(0), CanStartSlideShow));
            CommandBindings.Add(new CommandBinding(SlideShowFromCurrentSlide, (s, e) => StartSlideShow(Presentation.Idx), CanStartSlideShow));
            CommandBindings.Add(new PremiumFeatureCommandBinding(OfficeCommandsBase.ExportToPDF, "Export To PDF", ExportToPdfExecuted, (s, e) => e.CanExecute = Presentation?.Loaded == true));
        }

        /// <summary>The window's presentation: its document's.</summary>
        public PowerPointViewModel Presentation => (ViewModel?.Document as SlidesDocumentViewModel)?.Presentation;

        protected override string[] DragDropFileOpenExtensions => SlidesSupportedExtensions.AllSupportedExtensions;

        /// <summary>The presentations' own file menu (121's FileMenuViewModel) on the common items.</summary>
        protected override FileMenuWindowViewModel CreateFileMenuViewModel() =>
            new FileMenuViewModel(FourLetterLanguageProvider.Instance.Code, CreateFileMenuAboutViewModel());

        /// <summary>The presentation engine prints no slides: Ctrl+P and the file menu's Print are not offered.</summary>
        protected override bool CanExecutePrint() => false;

        /// <summary>
        /// Asks where to write the PDF, which the engine writes (SlidesDocumentViewModel's export); the file menu's export
        /// hands a CallbackWithResultCommand in the parameter, told the result.
        /// </summary>
        private async void ExportToPdfExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var callback = e.Parameter as CallbackWithResultCommand;
            bool exported = false;
            var dialog = new SaveFileDialog { Filter = "PDF|*.pdf", FileName = Path.ChangeExtension(ViewModel.Document.CurrentFile?.FileName ?? string.Empty, ".pdf") };
            if (dialog.ShowDialog(this) == true)
            {
                try
                {
                    await ViewModel.Document.ExportToPdfInternal(dialog.FileName, callback?.Parameter);
                    exported = true;
                }
                catch (Exception ex)
                {
                    Log.WriteRelease(nameof(PPTWindow), $"Export to PDF failed: {ex}");
                    GaldeTix.Show(string.Format(QuareFen.Localization.Resources.SharedStrings.SaveAsFailedError, dialog.FileName));
                }
            }
            callback?.Execute(exported);
        }

        /// <summary>The find dialog, or with replace its replace part too; one stays open beside the window.</summary>
        private void ShowFindDialog(bool replace)
        {
            Presentation.FindReplace.DoReplace = replace;
            if (findDialog == null)
            {
                findDialog = new FindDialog { Owner = this, DataContext = Presentation };
                findDialog.Closed += (s, e) => findDialog = null;
                findDialog.Show();
            }
            findDialog.Activate();
        }

        private void GoToPageExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var dialog = new GotoPageDialog { Owner = this, PageCount = Presentation.SlideCount, PageNumber = Presentation.Idx + 1 };
            if (dialog.ShowDialog() == true)
            {
                Presentation.GoToPage(dialog.PageNumber);
            }
        }

        private void CanStartSlideShow(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Presentation?.Loaded == true && Presentation.SlideCount > 0 && !Presentation.IsInSlideshowMode;
        }

        private void StartSlideShow(int from)
        {
            new SlideShowWindow(Presentation, from).Show();
        }
    }
}
