using System.Windows.Controls;
using System.Windows.Input;

namespace WordApp.BaseWordView
{
    /// <summary>The view that shows a word document's text and holds its text cursor.</summary>
    public class WordBaseView : UserControl
    {
        public WordBaseView()
        {
            Focusable = true;
        }

        /// <summary>Gives the view, and so its text cursor, the keyboard focus.</summary>
        public void FocusCursor()
        {
            Keyboard.Focus(this);
        }
    }
}
