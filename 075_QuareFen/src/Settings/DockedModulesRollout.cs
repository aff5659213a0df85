using System;

namespace QuareFen.Settings;

/// <summary>
/// Once-per-user rollout latch for the docked-modules feature: cohort (new user or product already
/// run on this machine) and the GA assignment.
/// </summary>
/// <remarks>
/// <para>Registry layout (all under the product registry <c>Software\CompleteOffice</c>):</para>
/// <code>
/// DockedModulesRollout\
///     NewUser                      (bool)  whether the user is new to the product
///     Assigned                     (bool)  the committed GA assignment
///     AssignedRequested            (bool)  the assignment staged for the next launch
/// </code>
/// <para>
/// <see cref="LatchCohort"/> records the cohort once. <see cref="TryRecord"/> stages an assignment in
/// <c>AssignedRequested</c>, and <see cref="CommitRecorded"/> copies it onto <c>Assigned</c>.
/// </para>
/// </remarks>
public class DockedModulesRollout
{
    private const string SubkeyName = "DockedModulesRollout";
    private const string NewUserValueName = "NewUser";
    private const string AssignedValueName = "Assigned";
    private const string AssignedRequestedValueName = "AssignedRequested";

    private readonly RegistryFlagSetting newUser;
    private readonly RegistryFlagSetting assigned;
    private readonly RegistryFlagSetting assignedRequested;

    /// <param name="productRegistryPath">Product registry root, for example <c>Software\CompleteOffice</c>.</param>
    public DockedModulesRollout(string productRegistryPath)
    {
        newUser = new RegistryFlagSetting(productRegistryPath, SubkeyName, NewUserValueName, defaultWhenMissing: false);
        assigned = new RegistryFlagSetting(productRegistryPath, SubkeyName, AssignedValueName, defaultWhenMissing: false);
        assignedRequested = new RegistryFlagSetting(productRegistryPath, SubkeyName, AssignedRequestedValueName, defaultWhenMissing: false);
    }

    /// <summary>
    /// The cohort this user belongs to, or <see langword="null"/> if it has not yet latched one.
    /// </summary>
    public bool? IsNewUser => newUser.HasStoredValue ? newUser.IsEnabled : null;

    /// <summary>The latched GA assignment, or <see langword="null"/> if never assigned (the product-default layer applies).</summary>
    public bool? Assigned => assigned.HasStoredValue ? assigned.IsEnabled : null;

    /// <summary>
    /// Records the user's new-user flag once. <paramref name="hasProductRunBefore"/> is supplied by the application;
    /// it is only consumed here.
    /// </summary>
    /// <param name="hasProductRunBefore">Reports whether the product already ran on this machine (the product's launch flag).</param>
    public void LatchCohort(Func<bool> hasProductRunBefore)
    {
        ArgumentNullException.ThrowIfNull(hasProductRunBefore);

        // Latches once: after NewUser is stored, later launches never re-evaluate the callback, so
        // the cohort stays fixed even once the product has run. If the write fails, the next call
        // tries again.
        if (newUser.HasStoredValue)
        {
            return;
        }

        // The callback reports a previous run, so a new user is its negation: a first run stores
        // NewUser as true.
        newUser.TrySetEnabled(!hasProductRunBefore());
    }

    /// <summary>
    /// Stages a GA assignment for the next launch. The write lands in
    /// <c>AssignedRequested</c>, which <see cref="CommitRecorded"/> folds into <see cref="Assigned"/>.
    /// </summary>
    /// <param name="enabled">Whether GA delivered this test with <c>DockedMode</c> enabled.</param>
    public bool TryRecord(bool enabled) => assignedRequested.TrySetEnabled(enabled);

    /// <summary>
    /// Applies the <c>AssignedRequested</c> value recorded by <see cref="TryRecord"/>.
    /// Reads <c>AssignedRequested</c>, then writes <c>Assigned</c> if it differs from the committed value.
    /// </summary>
    public void CommitRecorded()
    {
        // With nothing staged, the committed assignment is left as is; an absent AssignedRequested
        // never clears Assigned.
        if (!assignedRequested.HasStoredValue)
        {
            return;
        }

        bool requested = assignedRequested.IsEnabled;

        // Comparing against the nullable Assigned means a missing Assigned always differs, so the
        // first staged value is written even when it is false.
        if (Assigned != requested)
        {
            // The staged value is not removed after committing, so every later commit compares it
            // again; a failed write is ignored and retried on the next call.
            assigned.TrySetEnabled(requested);
        }
    }
}
