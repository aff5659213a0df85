namespace QuareFen.Settings;

/// <summary>
/// User choice to use the docked-modules UI mode — the user-pick layer of the feature's three-layer resolution.
/// </summary>
/// <remarks>
/// <para>Registry layout (all under the product registry <c>Software\CompleteOffice</c>):</para>
/// <code>
/// Settings\
///     DockedModules          (bool) active mode: true = docked modules, false = ribbon (missing if never set)
///     DockedModulesRequested (bool) pending user choice
/// </code>
/// <para>
/// <see cref="TrySetRequested"/> writes only <c>DockedModulesRequested</c>, while
/// <see cref="CommitRequested"/> copies it onto <c>DockedModules</c>.
/// This keeps the in-flight mode stable and makes the active value the one reported
/// as <see cref="DockedModulesSource.UserPick"/>.
/// </para>
/// </remarks>
public class DockedModulesSetting
{
    private const string ActiveValueName = "DockedModules";
    private const string RequestedValueName = "DockedModulesRequested";

    private readonly RegistryFlagSetting active;
    private readonly RegistryFlagSetting requested;

    /// <param name="productRegistryPath">Product registry root, for example <c>Software\CompleteOffice</c>.</param>
    public DockedModulesSetting(string productRegistryPath)
    {
        // Both values sit under the shared Settings subkey through the three-argument constructor.
        active = new RegistryFlagSetting(productRegistryPath, ActiveValueName, defaultWhenMissing: false);
        requested = new RegistryFlagSetting(productRegistryPath, RequestedValueName, defaultWhenMissing: false);
    }

    /// <summary>The in-flight mode, or <see langword="null"/> if never set.</summary>
    public bool? Active => active.HasStoredValue ? active.IsEnabled : null;

    /// <summary>A pending choice made this session, not yet applied. Takes effect on the next launch.</summary>
    public bool? Requested => requested.HasStoredValue ? requested.IsEnabled : null;

    /// <summary>Makes a pending choice. Returns <see langword="false"/> when it cannot be written.</summary>
    public bool TrySetRequested(bool enabled) => requested.TrySetEnabled(enabled);

    /// <summary>
    /// Applies the recorded <c>DockedModulesRequested</c> value.
    /// Reads <c>DockedModulesRequested</c>, then writes <c>DockedModules</c> if it differs from the committed value.
    /// </summary>
    public void CommitRequested()
    {
        bool enabled;
        // Without a pending request there is nothing to apply, and the active value, including a
        // missing one, stays as it is.
        if (Requested is { } stored)
        {
            enabled = stored;
        }
        else
        {
            return;
        }

        // A missing active value compares as unequal to either bool, so the first commit always
        // writes; this is what makes the user-pick layer appear. The request is kept afterwards,
        // so each commit reapplies it, and a failed write is silently retried next time.
        if (Active != enabled)
        {
            active.TrySetEnabled(enabled);
        }
    }
}
