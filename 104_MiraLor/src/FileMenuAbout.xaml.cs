/*
 * Shows the libraries-used pane on demand. LoadLibsUsed switches the view model into home mode,
 * builds a viewer bound to its HtmlString and adds it to the pane. UnloadLibsUsed clears home mode
 * and removes whichever viewer the field last held.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MiraLor.Controls.FileMenuWindow.About.Controls;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for FileMenuAbout.xaml
    /// </summary>
    public partial class FileMenuAbout : UserControl
    {
        LibsUsedViewer libsUsedViewer;

        public FileMenuAbout()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cast on every access, so it throws if DataContext holds anything other than a
        /// FileMenuAboutViewModel.
        /// </summary>
        FileMenuAboutViewModel ViewModel
        {
            get { return (FileMenuAboutViewModel)DataContext; }
        }

        public void LoadLibsUsed()
        {
            ViewModel.IsHomeMode = true;
            // The binding names the view model as its source, so it does not depend on the
            // viewer's own DataContext.
            var binding = new Binding("HtmlString") { Source = ViewModel, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };

            libsUsedViewer = new LibsUsedViewer()
            {
                Name = "LibsUsedViewerControl",
                Height = 264,
                Margin = new Thickness(4, 12, 4, 0),
                OverridesDefaultStyle = true,
                Padding = new Thickness(12),
                FontFamily = new System.Windows.Media.FontFamily("Arial"),
                FlowDirection = FlowDirection.LeftToRight
            };

            // Row index 1 takes effect only if the pane is a Grid.
            Grid.SetRow(libsUsedViewer, 1);

            BindingOperations.SetBinding(libsUsedViewer, LibsUsedViewer.HtmlProperty, binding);

            LibrariesUsedPane.Children.Add(libsUsedViewer);
        }

        public void UnloadLibsUsed()
        {
            ViewModel.IsHomeMode = false;
            LibrariesUsedPane.Children.Remove(libsUsedViewer);
        }
    }
}
