/*
 * Print preview control that borrows the main window's content: it detaches the content, hosts it
 * in its own grid, puts the document into preview mode and fits the page. Static fields hold the
 * borrowed view, the grid hosting it and the zoom saved beforehand, and are shared across
 * instances, so a later preview instance can take the view over from an earlier one's grid. When
 * the window reports that the file menu has been hidden, the handler puts the view back into the
 * window, leaves preview mode and restores the saved zoom.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MiraLor;

namespace WordApp
{
    /// <summary>
    /// Interaction logic for PrintPreview.xaml
    /// </summary>
    public partial class WordDocumentPrintPreview : UserControl
    {
        /// <summary>
        /// The borrowed window content; set to null once it has been returned to the window.
        /// </summary>
        static UIElement wordMainView;
        /// <summary>
        /// The grid currently hosting the borrowed view; set to null once the view is returned.
        /// </summary>
        static Grid wordMainViewParent;
        private bool _forPrint = false;
        /// <summary>
        /// The zoom level from before preview started, written back when the view is returned.
        /// </summary>
        static float zoomScale = 1.0f;
        public WordDocumentPrintPreview(bool forPrint)
        {
            _forPrint = forPrint;
            InitializeComponent();
            GetTheView(forPrint);
        }

        private void GetTheView(bool forPrint)
        {
            var window = EldaNix.Current.MainWindow as WordWindow;
            WordDocumentViewModel wordDocument = App.GetWordDocument();
            var uie = window.Content as UIElement;
            if (uie != null)
            {
                wordMainView = uie;
                wordMainViewParent = xWordContainerViewGrid;
                // The window content must be detached first, because a WPF element can have only
                // one logical parent and adding it to the grid while still attached would fail.
                window.Content = null;
                xWordContainerViewGrid.Children.Clear();
                xWordContainerViewGrid.Children.Add(uie);
                UpdateLayout();

                // Returning the view depends on this subscription; the handler removes it again
                // when it runs.
                window.ShowHideFileMenu += WordMainWindow_ShowHideFileMenu;

                if (wordDocument != null)
                {
                    wordDocument.SetPrintPreviewMode(true, forPrint);
                    // Saved before ZoomFitPage runs so the earlier zoom can be restored on exit.
                    zoomScale = wordDocument.MainTextViewModel.ZoomScale;
                    wordDocument.PagesViewModel.ZoomFitPage.Execute(null);
                }
            }
            else
            {
                // The window no longer holds the view, so it is taken from the grid that hosts it,
                // such as another preview instance's grid; the zoom is not saved again, so the
                // first saved value survives.
                uie = wordMainView;
                if (uie != null && wordMainViewParent != xWordContainerViewGrid)
                {
                    wordMainViewParent.Children.Clear();
                    xWordContainerViewGrid.Children.Clear();
                    xWordContainerViewGrid.Children.Add(uie);
                    UpdateLayout();
                    wordMainViewParent = xWordContainerViewGrid;

                    if (wordDocument != null)
                    {
                        wordDocument.SetPrintPreviewMode(true, forPrint);
                        wordDocument.PagesViewModel.ZoomFitPage.Execute(null);
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when the flag is false. It unsubscribes, then returns the first child of the
        /// hosting grid to the window and clears the shared state; if no grid or child is left,
        /// nothing is restored.
        /// </summary>
        private void WordMainWindow_ShowHideFileMenu(object sender, bool e)
        {
            if (!e)
            {
                WordWindow window = EldaNix.Current.MainWindow as WordWindow;
                window.ShowHideFileMenu -= WordMainWindow_ShowHideFileMenu;
                if (wordMainViewParent != null && wordMainViewParent.Children.Count > 0)
                {
                    UIElement uie = wordMainViewParent.Children[0] as UIElement;
                    wordMainViewParent.Children.Clear();
                    window.Content = uie;
                    WordDocumentViewModel wordDocument = App.GetWordDocument();
                    if(wordDocument != null)
                    {
                        wordDocument.SetPrintPreviewMode(false, false);
                        wordDocument.MainTextViewModel.ZoomScale = zoomScale;
                    }
                    uie.UpdateLayout();
                    wordMainViewParent = null;
                    wordMainView = null;
                }
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                WordDocumentViewModel wordDocument = App.GetWordDocument();
                // The DataContext is reassigned only when it differs, which avoids rebinding
                // everything each time the control becomes visible.
                if (DataContext != wordDocument)
                {
                    DataContext = wordDocument;
                }
                GetTheView(_forPrint);
            }
        }

        /// <summary>
        /// Left and Right page through the preview and are marked handled; any other key returns
        /// early unhandled, so it keeps routing.
        /// </summary>
        private void xWordContainerViewGrid_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                //Left Key
                case Key.Left:
                    xNavigationControl.PrevPageCommand?.Execute(null);
                    break;
                //Right Key
                case Key.Right:
                    xNavigationControl.NextPageCommand?.Execute(null);
                    break;
                default:
                    return;
            }
            e.Handled = true;
        }
    }
}
