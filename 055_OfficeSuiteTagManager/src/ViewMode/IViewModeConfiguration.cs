namespace OfficeSuite.TagManager.ViewMode;

/// <summary>
/// Configuration interface for the View Mode feature.
/// </summary>
public interface IViewModeConfiguration
{
    /// <summary>
    /// Gets a value indicating whether view mode is enabled.
    /// </summary>
    bool IsViewModeEnabled { get; }

    /// <summary>
    /// Gets a value indicating whether users should sign in before editing files in view mode.
    /// </summary>
    bool SignInToEdit { get; }

    /// <summary>
    /// Gets a value indicating whether the sign-in to edit dialog is enabled.
    /// </summary>
    bool IsSignInToEditDialogEnabled { get; }

    /// <summary>
    /// Gets a value indicating whether improved sign-in to edit messaging is enabled.
    /// </summary>
    bool IsSignInToEditImprovementsEnabled { get; }
}
