/*
 * Declares a LayoutPartDefinition subtype that adds no members.
 */
namespace OfficeSuite.Organizer.App.Controls.MainLayout;

public class ExpandableLayoutPartDefinition : LayoutPartDefinition
{
}
