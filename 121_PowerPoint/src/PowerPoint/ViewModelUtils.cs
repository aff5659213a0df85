using System.Windows;
using MiraLor;

namespace PowerPoint
{
    /// <summary>The main window's presentation, for the controls that reach it outside their data context (the slide's context menu).</summary>
    public static class ViewModelUtils
    {
        public static PowerPointViewModel ViewModelMainWindow => ((Application.Current?.MainWindow as MSWindow)?.ViewModel?.Document as SlidesDocumentViewModel)?.Presentation;
    }
}
