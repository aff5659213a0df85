/*
 * Commits a pending docking-mode request only when no other counted process instance is
 * registered. The current process is excluded by Id, and only registrations whose Type is in
 * countedProcessTypes count; if any remain, the request stays pending. Otherwise
 * DockedModulesSetting and DockedModulesRollout both commit, with their state logged before and
 * after. Exceptions inside the check are caught and logged as a warning rather than propagated.
 */
namespace QuareFen.Settings
{
    using System;
    using System.Linq;
    using QuareFen.Diagnostics;
    using QuareFen.Core.Contracts.Interfaces;

    public static class DockedModulesCommit
    {
        public static void CommitIfLastInstance(
            string productRegistryPath,
            IProcessRegistry processRegistry,
            ILogger? logger,
            params int[] countedProcessTypes)
        {
            try
            {
                ProcessRegistration current = processRegistry.CurrentProcessRegistration;

                // With no countedProcessTypes given, nothing matches, so the current process
                // always counts as the last instance and the commit runs.
                ProcessRegistration[] otherInstances = processRegistry.GetProcesses()
                    .Where(registration => registration.Id != current.Id && countedProcessTypes.Contains(registration.Type))
                    .ToArray();

                var pick = new DockedModulesSetting(productRegistryPath);
                var rollout = new DockedModulesRollout(productRegistryPath);

                logger?.LogInfo($"[DockingMode] commit check by type={current.Type} pid={current.Pid}: pick active={pick.Active} " +
                                $"requested={pick.Requested}, rollout assigned={rollout.Assigned} otherInstances=[{string.Join(", ", otherInstances.Select(registration => $"type={registration.Type} pid={registration.Pid}"))}]");

                if (otherInstances.Length > 0)
                {
                    logger?.LogInfo("[DockingMode] not the last instance - the requested mode stays pending.");
                    return;
                }

                pick.CommitRequested();
                rollout.CommitRecorded();

                logger?.LogInfo($"[DockingMode] committed: pick active={pick.Active}, rollout assigned={rollout.Assigned}");
            }
            catch (Exception ex)
            {
                logger?.LogWarn($"[DockingMode] commit check failed. {ex}");
            }
        }
    }
}
