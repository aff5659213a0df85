namespace MiraLor
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for FileMenuInfo.xaml
    /// </summary>
    public partial class FileMenuInfo : UserControl
    {
        public FileMenuInfo()
        {
            this.InitializeComponent();
            // The protection panel comes first, then the restriction panel, each only when the factory returns one
            // (a program whose engine has no protection returns none).
            var protection = MSFactoryCreater.FactoryCreater.CreateFileMenuInfoDocumentProtection();
            if (protection != null)
            {
                this.xFileMenuInfoDocumentProtection.Children.Add(protection);
            }
            var userControl = MSFactoryCreater.FactoryCreater.CreateFileMenuInfoDocumentRestriction();
            if (userControl != null)
            {
                this.xFileMenuInfoDocumentProtection.Children.Add(userControl);
            }
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a new selection clears the property list. A bare deselection leaves it
            // unchanged.
            if (e.AddedItems.Count > 0)
            {
                // de la mai multe date, deselectam din info property list
                this.xDocProperties.SelectedIndex = -1;
            }
        }
    }
}
