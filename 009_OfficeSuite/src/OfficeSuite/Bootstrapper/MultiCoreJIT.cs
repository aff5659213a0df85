using System;
using System.IO;
using System.Runtime;
using System.Threading.Tasks;

namespace OfficeSuite.Bootstrapper;

/// <summary>
/// Provides methods for controlling multi-core Just-In-Time (MCJ) compiler profiling to optimize application startup.
/// </summary>
/// <remarks>The MultiCoreJIT class enables and manages startup profiling for applications targeting .NET, allowing
/// for optimized code generation during the first launch on multi-processor systems. Use StartStartupProfileRecording
/// at application startup to record JIT compilation events for later optimization. StopStartupProfileRecording
/// stops the profiling. Profiles older than 20 days are removed from the profile directory.
/// Profiling features are automatically skipped on single-processor systems, as multi-core optimization is not
/// applicable.</remarks>
static class MultiCoreJIT
{
    /// <summary>
    /// Cancels profiling.
    /// </summary>
    public static void StopStartupProfileRecording()
    {
        // A null profile name ends profiling that was started by StartStartupProfileRecording.
        ProfileOptimization.StartProfile(null);
    }

    /// <summary>
    /// Calling Multi-Core JIT profiling. Should be called once per application.
    /// </summary>
    public static void StartStartupProfileRecording()
    {
        // MCJIT only works on multi-core CPUs. 
        if (Environment.ProcessorCount == 1)
            return;

        // Assigned only inside the try, so every path that fails returns before the variable is
        // used.
        string profileRoot;

        var tempPath = Path.GetTempPath();
        try
        {
            profileRoot = Path.Combine(tempPath, Constants.ProfileDirectory);
        }
        catch (ArgumentException)
        {
            // path is invalid (should never occur though)
            return;
        }

        // When the folder cannot be created, the method returns without starting a profile, so the
        // application runs without multicore JIT.
        if (!Directory.Exists(profileRoot))
            try
            {
                Directory.CreateDirectory(profileRoot);
            }
            catch
            {
                // exception may occuce because of permissions (e.g. IT policy)
                return;
            }

        // Directory must exist, otherwise the profile file is lost.
        ProfileOptimization.SetProfileRoot(profileRoot);

        // Cleanup waits two minutes, so that it stays clear of startup, and runs on a pool thread
        // without being awaited. With 20 days of retention, a profile last written 21 days ago is
        // deleted and one written 19 days ago is kept.
        Task.Delay(2 * 60 * 1000).ContinueWith(_ =>
        {
            // clear old MCJ profiles
            try
            {
                // Lists only the top-level files in the profile folder. Subdirectories are not
                // touched.
                var files = Directory.GetFiles(profileRoot);
                if (files.Length > 0)
                {
                    var modificationStartDateTime = DateTime.UtcNow.AddDays(-20);
                    foreach (var file in files)
                        if (File.GetLastWriteTimeUtc(file) < modificationStartDateTime)
                            File.Delete(file);
                }
            }
            catch (Exception)
            {
                // cleanup failures are ignored
            }
        });

        // start profiling (even if files cannot be cleared or any other problem)
        ProfileOptimization.StartProfile("Startup-Profile-" +
                                         Path.GetFileNameWithoutExtension(NativeMethods
                                             .GetExecutableFileName()));
    }
}
