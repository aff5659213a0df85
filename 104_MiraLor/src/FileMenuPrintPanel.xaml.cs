/*
 * Hosts the print settings view and the print preview in the file menu, building both lazily the
 * first time the panel becomes visible. The preview gets page-navigation command bindings that
 * forward to the print view model reached through the panel's DataContext. That view model also
 * becomes the preview's DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QuareFen;
using QuareFen.Wpf.Utils;
using MiraLor.Controls.FileMenuWindow.ViewModels;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for FileMenuPrintPanel.xaml
    /// </summary>
    public partial class FileMenuPrintPanel
    {
        /// <summary>
        /// This is null whenever the DataContext is not a PrintFileMenuItem, and the
        /// null-conditional calls in the bindings tolerate that.
        /// </summary>
        private FileMenuPrintViewModel ViewModel
            => (DataContext as PrintFileMenuItem)?.FileMenuPrintVM;

        public FileMenuPrintPanel()
        {
            InitializeComponent();
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This runs only when the panel becomes visible and only while the settings host is
            // still empty, so the views and bindings are created once. Hiding and reshowing the
            // panel reuses them.
            if (((bool)e.NewValue) && (xFileMenuPrintSettings.Content == null))
            {
                xFileMenuPrintSettings.Content = MSFactoryCreater.FactoryCreater.CreateFileMenuPrintSettingsView();

                var viewFileMenuPrintPreview =
                   MSFactoryCreater.FactoryCreater.CreateFileMenuPrintPreview();

                #region Page Navigation commands
                
                // Each handler and can-execute delegate reads ViewModel when it runs rather than
                // capturing it, so the commands follow the panel's current DataContext.
                viewFileMenuPrintPreview.AddHandledCommandBinding(NavigationCommands.NextPage, 
                    arg =>
                    {
                        ViewModel?.NavigatePageNext();
                    },
                    () => ViewModel?.CanNavigatePageNext);

                viewFileMenuPrintPreview.AddHandledCommandBinding(NavigationCommands.PreviousPage, 
                    arg =>
                    {
                        ViewModel?.NavigatePagePrev();
                    },
                    () => ViewModel?.CanNavigatePagePrev);

                viewFileMenuPrintPreview.AddHandledCommandBinding(NavigationCommands.FirstPage,  
                    arg =>
                    {
                        ViewModel?.NavigatePageFirst();
                    },
                    () => ViewModel?.CanNavigatePageFirst);

                viewFileMenuPrintPreview.AddHandledCommandBinding(NavigationCommands.LastPage, 
                    arg =>
                    {
                        ViewModel?.NavigatePageLast();
                    },
                    () => ViewModel?.CanNavigatePageLast);

                viewFileMenuPrintPreview.AddHandledCommandBinding(NavigationCommands.GoToPage,
                    arg =>
                    {
                        // The GoToPage command argument is passed through unchanged, and
                        // NavigateTo interprets it.
                        ViewModel?.NavigateTo(arg);
                    },
                    () => ViewModel?.CanNavigateTo);
                #endregion

                // This is assigned only once, so the preview keeps the view model present at first
                // display even if the panel's DataContext changes later.
                viewFileMenuPrintPreview.DataContext = ViewModel;

                xContentPrintPreview.Content = viewFileMenuPrintPreview;
            }
        }
    }
}
