namespace GalreRex.Mail.Wpf.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ComposeToolbarView.xaml
    /// </summary>
    public partial class ComposeToolbarView : UserControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ComposeToolbarView"/> class.
        /// </summary>
        public ComposeToolbarView()
        {
            // The font picker is declared in the XAML. This class adds no behaviour.
            this.InitializeComponent();
        }

        #endregion
    }
}
