namespace MiraLor
{
    /// <summary>
    /// Shows the page that lists the libraries the program uses and their licences.
    /// </summary>
    public partial class LibrariesUsedDialog : TileWindow
    {
        public LibrariesUsedDialog()
        {
            InitializeComponent();
        }

        public void SetHtml(string html)
        {
            LibrariesBrowser.NavigateToString(html);
        }
    }
}
