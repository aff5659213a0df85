namespace QuareFen.Settings;

/// <summary>
/// Resolves the docked-modules UI mode for the current user.
/// </summary>
public class DockedModulesMode
{
    private readonly DockedModulesSetting setting;
    private readonly DockedModulesRollout rollout;
    private readonly DockedModulesDefaults defaults;

    /// <param name="productRegistryPath">Product registry root, for example <c>Software\CompleteOffice</c>.</param>
    /// <param name="defaults">GA defaults for the current user cohort.</param>
    public DockedModulesMode(string productRegistryPath, DockedModulesDefaults defaults)
    {
        setting = new DockedModulesSetting(productRegistryPath);
        rollout = new DockedModulesRollout(productRegistryPath);
        this.defaults = defaults;
    }

    /// <summary>The effective mode the UI uses: enabled means docked modules; otherwise ribbon. Read-only — never latches.</summary>
    public bool IsEnabled
    {
        get
        {
            return Resolve(out _);
        }
    }

    /// <summary>Which layer produced <see cref="IsEnabled"/>.</summary>
    public DockedModulesSource Source
    {
        get
        {
            // Each read resolves afresh from the registry, so reading IsEnabled and Source
            // separately can disagree if a value changes between the two reads.
            _ = Resolve(out DockedModulesSource source);
            return source;
        }
    }

    /// <summary>
    /// The mode the UI should apply at launch, based on the pending request (<c>DockedModulesRequested</c>):
    /// the request's value if one is recorded, otherwise the effective <see cref="IsEnabled"/>. Read-only — never latches.
    /// </summary>
    public bool IsRequestedEnabled => setting.Requested ?? IsEnabled;

    /// <summary>Records the request (<c>DockedModulesRequested</c>) for the next launch. Returns <see langword="false"/> when it cannot be written.</summary>
    public bool TrySetRequestedEnabled(bool enabled) => setting.TrySetRequested(enabled);

    /// <summary>
    /// Precedence is user pick, then rollout assignment, then product default. Each layer counts
    /// only when its registry value is actually stored, so a stored false still wins over lower
    /// layers. Swapping the first two checks would let a rollout override an explicit user choice.
    /// </summary>
    private bool Resolve(out DockedModulesSource source)
    {
        if (setting.Active is { } user)
        {
            source = DockedModulesSource.UserPick;
            return user;
        }

        if (rollout.Assigned is { } assigned)
        {
            source = DockedModulesSource.Rollout;
            return assigned;
        }

        source = DockedModulesSource.ProductDefault;
        // An unlatched cohort (null) falls to the existing-user default, so only a stored NewUser
        // of true selects the new-user default.
        return rollout.IsNewUser is true ? defaults.ForNewUsers : defaults.ForExistingUsers;
    }
}
