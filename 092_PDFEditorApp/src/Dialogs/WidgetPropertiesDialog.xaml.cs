/*
 * Code-behind for the form-widget properties dialog. SetWidgetEditView creates and initializes a
 * WidgetPropertiesViewModel, makes it the DataContext and pushes an analytics page view. Closing
 * while editing is enabled pops that view. StopEditing clears IsEditEnabled before popping, so a
 * later close does not pop again. The key handlers let Enter commit and Escape revert the binding
 * of a text box or combo box.
 */
namespace PDFEditorApp.Dialogs
{
    using QuareFen.Wpf.Dialogs;
    using PDF.Controls.Annotations;
    using PDFCommon.Utils;
    using PDFEditorApp.ViewModels;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using AnalyticsUtils = MiraLor.Utils.Analytics;

    using MiraLor;
    using PDF;

    using System.Drawing;
    using Application = System.Windows.Application;
    using ComboBox = System.Windows.Controls.ComboBox;
    using Label = System.Windows.Controls.Label;
    using ListBox = System.Windows.Controls.ListBox;
    using UserControl = System.Windows.Controls.UserControl;
    using Window = System.Windows.Window;
    using TextBox = System.Windows.Controls.TextBox;
    using QuareFen.Framework.Wpf.DialogService;
    using QuareFen.Framework.Wpf;

    /// <summary>
    /// Interaction logic for WidgetPropertiesDialog.xaml .
    /// </summary>
    public partial class WidgetPropertiesDialog : DialogWindow, IDialogWindow
    {
        public WidgetPropertiesDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// This has to run before StopEditing is called or the window closes. Both of those cast
        /// DataContext to WidgetPropertiesViewModel and use the result directly.
        /// </summary>
        internal ViewModels.WidgetPropertiesViewModel SetWidgetEditView(WidgetEditView editView)
        {
            var viewModel = new WidgetPropertiesViewModel();
            viewModel.Init(editView); 
            DataContext = viewModel;
            PDFCommon.Utils.Analytics.PushWidgetEditPageView(GetType().Name, editView);
            return viewModel;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // If StopEditing already ran, IsEditEnabled is false here and its pop is not repeated.
            if ((DataContext as WidgetPropertiesViewModel).IsEditEnabled)
            {
                MiraLor.Utils.Analytics.MSGA4Analytics.PopPageView();
            }
        }
      
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // Owner is null for an unowned dialog, and then nothing is activated.
            this.Owner?.Activate();
        }

        /// <summary>
        /// Escape copies the bound value back into the box, discarding typed text. Enter writes the
        /// typed text to the source straight away.
        /// </summary>
        private void TextBox_PreviewKeyDownCancelBindingOnEscape(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                (sender as TextBox)?.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            }

            if (e.Key == Key.Enter)
            {
                (sender as TextBox)?.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            }
        }

        /// <summary>
        /// Gives the Text binding of an editable combo box the same Escape and Enter behavior.
        /// </summary>
        private void ComboBox_PreviewKeyDownCancelBindingOnEscape(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                (sender as ComboBox)?.GetBindingExpression(ComboBox.TextProperty).UpdateTarget();
            }

            if (e.Key == Key.Enter)
            {
                (sender as ComboBox)?.GetBindingExpression(ComboBox.TextProperty).UpdateSource();
            }
        }

        /// <summary>
        /// Commits the Text binding when the drop-down closes, so a font size picked from the list
        /// is written to the source at once.
        /// </summary>
        private void ComboFontSize_DropDownClosed(object sender, EventArgs e)
        {
            (sender as ComboBox)?.GetBindingExpression(ComboBox.TextProperty).UpdateSource();
        }

        public void StopEditing()
        {
            (DataContext as WidgetPropertiesViewModel).IsEditEnabled = false;
            // Pops the page view pushed in SetWidgetEditView. Clearing the flag first keeps
            // OnClosed from popping a second time.
            MiraLor.Utils.Analytics.MSGA4Analytics.PopPageView();
        }
    }
}
