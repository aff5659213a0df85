/*
 * Record of two init-only string defaults, each overridable through object initializers.
 */
namespace MiraLor;

public record AboutFileMenuItemLabels
{
    public AboutFileMenuItemLabels() { }

    public string AutomationId { get; init; } = "AboutItem";

    public string TitleResourceKey { get; init; } = "miStartFileMenuAbout";
}
