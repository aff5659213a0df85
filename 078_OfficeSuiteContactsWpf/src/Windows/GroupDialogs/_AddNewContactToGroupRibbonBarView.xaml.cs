/*
 * Code-behind for a ribbon bar view that only loads its markup.
 */
namespace OfficeSuite.Contacts.Wpf.Windows.GroupDialogs
{
    public partial class AddNewContactToGroupRibbonBarView
    {
        public AddNewContactToGroupRibbonBarView()
        {
            this.InitializeComponent();
        }
    }
}
