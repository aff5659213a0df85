using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Controls.Wpf.SharpTreeView
{
    /// <summary>
    /// The box in which a node's name is edited: Enter or losing focus saves the text through the
    /// node (which may refuse it and keep the box open), Escape cancels.
    /// </summary>
    public class EditTextBox : TextBox
    {
        private bool committing;

        public SharpTreeNode Node { get; set; }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Commit();
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                Node.IsEditing = false;
                Node.CancelEdit();
                e.Handled = true;
            }
            else
            {
                base.OnKeyDown(e);
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            if (Node.IsEditing)
                Commit();
        }

        private void Commit()
        {
            if (committing)
                return;
            committing = true;
            try
            {
                if (Node.SaveEditText(Text))
                    Node.IsEditing = false;
            }
            finally
            {
                committing = false;
            }
        }
    }
}
