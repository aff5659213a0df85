#nullable disable
using System.Windows;
using MiraLor;

namespace TextEditing
{
    /// <summary>
    /// Represents a view model for the selection handle used in text editing operations.
    /// </summary>
    /// <remarks>The <see cref="TextSelectionHandleViewModel"/> encapsulates the visibility state of the
    /// selection handle and provides change notifications via the <see cref="ViewModelBase"/>
    /// framework.</remarks>
    public class TextSelectionHandleViewModel : ViewModelBase
    {
        /// <summary>
        /// The default Visibility value is Visible, so a new handle counts as shown until Visible
        /// is set otherwise.
        /// </summary>
        private Visibility visible;
        public Visibility Visible
        {
            get => visible;
            // Raises change notification through the ViewModelBase helper so bound views follow
            // the handle's state.
            set => SetProperty(ref visible, value);
        }

        public TextSelectionHandleViewModel() : base() { }
    }
}
