using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor.Controls
{
    /// <summary>
    /// The status bar's page box: the user types a page number or label, and Enter raises
    /// NavigationCommands.GoToPage with the typed text, routed to the window's command binding.
    /// </summary>
    public class OfficePageNavigationControl : TextBox
    {
        public OfficePageNavigationControl()
        {
            MinWidth = 40;
        }

        /// <summary>
        /// Focuses the box with its text selected, so typing replaces it.
        /// </summary>
        public void StartManualInput()
        {
            Focus();
            SelectAll();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Enter && NavigationCommands.GoToPage.CanExecute(Text, this))
            {
                NavigationCommands.GoToPage.Execute(Text, this);
                e.Handled = true;
            }
        }
    }
}
