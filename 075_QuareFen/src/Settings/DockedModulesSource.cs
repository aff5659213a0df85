namespace QuareFen.Settings;

/// <summary>
/// The layer that decided the docked-modules mode.
/// </summary>
public enum DockedModulesSource
{
    ProductDefault,
    Rollout,
    UserPick
}
