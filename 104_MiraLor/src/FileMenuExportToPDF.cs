/*
 * Builds the PDF export page the first time the control becomes visible. A settings element and a
 * preview control come from the factory and go into two panels. The preview gets bindings for five
 * page navigation commands, each forwarding to this control's view model, and takes that view
 * model as its data context.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for FilemenuExportToPDF.xaml
    /// </summary>
    public partial class FileMenuExportToPDF : UserControl
    {
        public FileMenuExportToPDF()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when DataContext is missing or of another type; the bindings' null-conditional
        /// calls then do nothing and report null.
        /// </summary>
        private FileMenuPrintViewModel ViewModel => DataContext as FileMenuPrintViewModel;

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the change to visible does work; hiding leaves the built views in place.
            if ((bool)e.NewValue)
            {
                // An empty settings panel marks the first showing, so later showings do not add
                // the views and bindings twice.
                if (xFileMenuExportToPDFSettings.Children.Count == 0)
                {

                    UIElement pdfView = MSFactoryCreater.FactoryCreater.CreateFileMenuExportToPDFSettings();
                    // A null result adds nothing and leaves the panel empty, so the build is
                    // retried on the next showing.
                    if (pdfView is not null)
                    {
                        xFileMenuExportToPDFSettings.Children.Add(pdfView);
                        UserControl preview = MSFactoryCreater.FactoryCreater.CreateFileMenuExportToPDFPreview();

                        // The lambdas read ViewModel when invoked, so they follow later
                        // DataContext changes on this control.
                        QuareFen.Wpf.Utils.UIHelper.AddHandledCommandBinding(
                            preview,
                            NavigationCommands.NextPage,
                            (arg) => ViewModel?.NavigatePageNext(),
                            () => ViewModel?.CanNavigatePageNext);

                        QuareFen.Wpf.Utils.UIHelper.AddHandledCommandBinding(
                            preview,
                            NavigationCommands.PreviousPage,
                            (arg) => ViewModel?.NavigatePagePrev(),
                            () => ViewModel?.CanNavigatePagePrev);

                        QuareFen.Wpf.Utils.UIHelper.AddHandledCommandBinding(
                            preview,
                            NavigationCommands.FirstPage,
                            (arg) => ViewModel?.NavigatePageFirst(),
                            () => ViewModel?.CanNavigatePageFirst);

                        QuareFen.Wpf.Utils.UIHelper.AddHandledCommandBinding(
                            preview,
                            NavigationCommands.LastPage,
                            (arg) => ViewModel?.NavigatePageLast(),
                            () => ViewModel?.CanNavigatePageLast);

                        // The command parameter passes straight through to NavigateTo.
                        QuareFen.Wpf.Utils.UIHelper.AddHandledCommandBinding(
                            preview,
                            NavigationCommands.GoToPage,
                            (arg) => ViewModel?.NavigateTo(arg),
                            () => ViewModel?.CanNavigateTo);

                        // A local value set once, so the preview keeps this view model even if
                        // this control's DataContext later changes.
                        preview.DataContext = ViewModel;
                        xFileMenuExportToPDFPreview.Children.Add(preview);
                    }
                }
            }
        }
    }
}
