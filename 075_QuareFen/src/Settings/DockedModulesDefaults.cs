namespace QuareFen.Settings;

/// <summary>
/// GA defaults for the docked-modules feature for the current user cohort.
/// </summary>
/// <param name="ForNewUsers">Default for new users.</param>
/// <param name="ForExistingUsers">Default for existing users.</param>
public readonly record struct DockedModulesDefaults(bool ForNewUsers, bool ForExistingUsers);
