namespace OfficeSuite.Organizer.App.Controls.MainLayout
{
	/// <summary>
	/// This class is just used to identify parent
	/// controls which provides expandable dock area
	/// such as TabLayoutPartDefinition
	/// </summary>
	public class ExpandableLayoutPartDefinition : LayoutPartDefinition
	{
	}
}
