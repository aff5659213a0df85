using OfficeSuite.Organizer.Wpf.Controls;

namespace OfficeSuite.Organizer.App.Views
{
    /// <summary>
    /// Shows the change login window.
    /// </summary>
    public partial class ChangeLoginView : UserControlBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeLoginView"/> class.
        /// </summary>
        public ChangeLoginView()
        {
            this.InitializeComponent();
        }
    }
}
