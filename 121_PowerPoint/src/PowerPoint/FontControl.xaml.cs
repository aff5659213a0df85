namespace PowerPoint
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for FontControl.xaml
    /// </summary>
    public partial class FontControl : UserControl
    {
        public FontControl()
        {
            // The named font, size, colour and style controls stay null until this runs.
            this.InitializeComponent();
        }
    }
}
