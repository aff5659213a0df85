/*
 * Code-behind for the page-object properties panel: it owns a PageObjectPropertiesViewModel and
 * sends flip and rotate commands to that model's current Editor. A command is enabled only when an
 * editor is set and is not read-only. Flipping is also refused for a TextBlockEditor, and rotation
 * also needs SupportsRotation. Exceptions from the editor go to PDFApplication.HandleError instead
 * of propagating.
 */
using System;
using System.Windows.Input;
using PDF.Controls.Editing;
using PDFCommon.ViewModels;

namespace PDFCommon.Views
{
    /// <summary>
    /// Interaction logic for PageObjectPropertiesView.xaml
    /// </summary>
    public partial class PageObjectPropertiesView
    {
        public PageObjectPropertiesView()
        {
            InitializeComponent();
            // The view creates its own view model, passing null, so the Editor property has a
            // target before any host assigns one.
            DataContext = new PageObjectPropertiesViewModel(null);
        }

        public PageElementEditor Editor
        {
            get => ViewModel?.Editor;
            // The setter has no null check: it expects DataContext to still be the view model
            // created in the constructor.
            set => ViewModel.Editor = value;
        }

        private PageObjectPropertiesViewModel ViewModel => DataContext as PageObjectPropertiesViewModel;

        private void OnFlipHorizontally(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ViewModel?.Editor?.FlipHorizontally();
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, true);
            }
            finally
            {
                // Set in finally so the command counts as handled even when the editor threw.
                e.Handled = true;
            }
        }

        private void OnFlipVertically(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ViewModel?.Editor?.FlipVertically();
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, true);
            }
            finally
            {
                e.Handled = true;
            }
        }

        private void CanFlipObject(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ViewModel?.Editor != null && !ViewModel.Editor.IsReadOnly && !(ViewModel.Editor is TextBlockEditor);

            e.Handled = true;
        }

        private void CanRotateObject(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ViewModel?.Editor != null && !ViewModel.Editor.IsReadOnly && ViewModel.Editor.SupportsRotation;
            e.Handled = true;
        }

        private void OnRotateClockwise(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Clockwise passes RotateAngle negated; the counterclockwise handler passes it
                // unchanged.
                ViewModel?.Editor?.Rotate(-1 * AcroObjectEditor.RotateAngle);
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, true);
            }
            finally
            {
                e.Handled = true;
            }
        }

        private void OnRotateCounterclockwise(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ViewModel?.Editor?.Rotate(AcroObjectEditor.RotateAngle);
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, true);
            }
            finally
            {
                e.Handled = true;
            }
        }
    }
}
