namespace OfficeSuite.Organizer.Wpf.Controls.TreeView
{
    /// <summary>
    /// Marks the view model of an account's root node, which is never deleted, moved into a
    /// folder or dropped below the last account.
    /// </summary>
    public interface IAccountRootNodeViewModel
    {
    }
}
