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
            // The protection panel is always added first. The restriction panel follows only when
            // the factory returns one.
            this.xFileMenuInfoDocumentProtection.Children.Add(MSFactoryCreater.FactoryCreater.CreateFileMenuInfoDocumentProtection());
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
