#nullable enable

using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.System.JobObjects;

namespace QuareFen.Windows.Diagnostics;

/// <summary>
/// Kernel Job Object–based lifetime guarantee for spawned worker processes.  The
/// job is created with JOB_OBJECT_LIMIT_KILL_ON_JOB_CLOSE, so closing the job handle —
/// on a graceful exit or when the host terminates — terminates every process that has
/// been assigned to the job.
/// </summary>
public sealed class WorkerProcessJob : IWorkerProcessJob, IDisposable
{
    /// <summary>
    /// Null or invalid means disabled. Every member checks this and does nothing rather than throw.
    /// </summary>
    private readonly SafeHandle? job;

    private WorkerProcessJob(SafeHandle? job) => this.job = job;

    /// <summary>
    /// Gets a value indicating whether the job is available for assigning worker processes to it.
    /// </summary>
    public bool IsEnabled => job is { IsInvalid: false };

    /// <summary>
    /// Creates the job.  Where any of this fails, the returned value simply reports
    /// <see cref="IsEnabled"/> as <see langword="false"/> and nothing is touched upon
    /// disposal.
    /// </summary>
    public static unsafe WorkerProcessJob Create()
    {
        try
        {
            // An unnamed job with default security, so no other process can open it by name.
            SafeHandle job = PInvoke.CreateJobObject(null, default(string));

            if (job is null || job.IsInvalid)
            {
                job?.Dispose();
                return new WorkerProcessJob(null);
            }

            JOBOBJECT_EXTENDED_LIMIT_INFORMATION information = default;
            // Kill-on-close is the only limit set, so workers are not otherwise constrained.
            information.BasicLimitInformation.LimitFlags = JOB_OBJECT_LIMIT.JOB_OBJECT_LIMIT_KILL_ON_JOB_CLOSE;

            bool set = PInvoke.SetInformationJobObject(
                job,
                JOBOBJECTINFOCLASS.JobObjectExtendedLimitInformation,
                &information,
                (uint)sizeof(JOBOBJECT_EXTENDED_LIMIT_INFORMATION));

            // Without the limit the job would not kill workers on close, so the handle is released
            // and the instance reports disabled.
            if (!set)
            {
                job.Dispose();
                return new WorkerProcessJob(null);
            }

            return new WorkerProcessJob(job);
        }
        catch (Exception)
        {
            // Any interop failure also gives a disabled instance, so callers never need a try
            // block around Create.
            return new WorkerProcessJob(null);
        }
    }

    /// <summary>
    /// Adds a worker process to the job.
    /// </summary>
    /// <param name="worker">The process to assign.</param>
    /// <param name="win32Error">The Win32 error code, in case of failure; otherwise, zero.</param>
    /// <returns><see langword="true"/> when the process has been assigned to the job successfully; otherwise, <see langword="false"/>.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="worker"/> is <see langword="null"/>.</exception>
    public bool TryAssign(Process worker, out int win32Error)
    {
        ArgumentNullException.ThrowIfNull(worker);
        win32Error = 0;

        // A disabled job reports failure with error zero, which tells it apart from a failed
        // assignment.
        if (job is null || job.IsInvalid)
            return false;

        try
        {
            // A worker assigned after it has exited, or one already in a job that forbids nesting,
            // fails here and the error code comes back.
            bool assigned = PInvoke.AssignProcessToJobObject(job, worker.SafeHandle);

            if (assigned)
                return true;

            // The error must be read right after the call, before other interop can overwrite it.
            win32Error = Marshal.GetLastWin32Error();
            return false;
        }
        catch (Exception)
        {
            // Exceptions, such as from a process whose handle is no longer available, give false
            // with error zero.
            return false;
        }
    }

    /// <summary>
    /// Disposes the job and so, by kill-on-job-close, terminates every process still in it.
    /// </summary>
    public void Dispose() => job?.Dispose();
}
