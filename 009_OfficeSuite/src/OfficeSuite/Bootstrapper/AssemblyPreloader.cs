/*
 * Records which assemblies the process has loaded in a profile file under the temp folder, and on
 * a later start loads those assemblies again in parallel so they are ready before first use.
 * WriteProfileIfMissingAsync deletes other profiles with the same prefix, then writes the current
 * domain's assembly full names minus the excluded prefixes; PreloadAssembliesAsync reads that file
 * back. Both use one lazily built path, keyed by executable name and version, so preloading only
 * finds a profile written by an earlier run of the same executable and version.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading.Tasks;

namespace OfficeSuite.Bootstrapper
{
    public class AssemblyPreloader
    {
        public static AssemblyPreloader Instance => lazyInstance.Value;

        private AssemblyPreloader()
        {
            // The path is built once on first use, so the version and executable name are only
            // queried once per instance.
            lazyProfileFileFullPath = new Lazy<string>(() => CreateProfilePath());
        }
        
        public Task WriteProfileIfMissingAsync()
        {
            return Task.Run(() =>
            {
                CleanOldProfiles();

                if (!Directory.Exists(ProfileDirectory))
                {
                    Directory.CreateDirectory(ProfileDirectory);
                }

                var assemblies = new List<string>();
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    {
                        // Matching is by prefix, so an entry also excludes any assembly whose full
                        // name merely begins with that text.
                        if (!excludedAssemlyNamesFromPreload.Any(blackListName => assembly.FullName.StartsWith(blackListName)))
                        {
                            assemblies.Add(assembly.FullName);
                        }
                    }
                }

                // Replaces any existing file, one assembly full name per line.
                File.WriteAllLines(ProfileFileFullPath, assemblies);

                return true;
            });
        }

        public Task PreloadAssembliesAsync()
        {
            //isExecutingAssemblyUnversioned is true whenever we do an in-place build and files are locked, so we cannot write a new profile
            return Task.Run(async () =>
            {
                if (!IsUnversionedExecutingAssembly() && File.Exists(ProfileFileFullPath))
                {
                    var assemblyFullNames = File.ReadLines(ProfileFileFullPath);
                    var tasks = new List<Task>();
                    foreach (var assemblyFullNameString in assemblyFullNames)
                    {
                        // Each name gets its own thread-pool task, so loads proceed in parallel.
                        tasks.Add(Task.Run(() =>
                        {
                            var assemblyName = new AssemblyName(assemblyFullNameString);
                            try
                            {
                                // A failing load is swallowed so one stale or unresolvable entry
                                // cannot fault the combined task.
                                Assembly.Load(assemblyName);
                            }
                            catch
                            {
                                // ignored
                            }

                            ;
                        }));
                    }

                    // Completes once every load has been attempted; ConfigureAwait(false) avoids
                    // resuming on a captured context.
                    await Task.WhenAll(tasks).ConfigureAwait(false);
                }
            });
        }

        private void CleanOldProfiles()
        {
            if (Directory.Exists(ProfileDirectory))
            {
                // The pattern also matches the current profile, which the comparison below keeps.
                foreach (var file in Directory.GetFiles(ProfileDirectory, fileNamePrefix + '*'))
                {
                    if (file != ProfileFileFullPath)
                    {
                        try
                        {
                            File.Delete(file);
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }
            }
        }


        private bool IsUnversionedExecutingAssembly()
        {
            //this is true when we do an in-place build and the assembly file is locked
            var v = Assembly.GetExecutingAssembly().GetName().Version;
            return (v.Major == 0 && v.Minor == 1 && v.Build == 0 && v.Revision == 0);
        }

        private string ProfileDirectory => Path.Combine(Path.GetTempPath() ?? string.Empty, "OfficeSuiteProfile");

        private string CreateProfilePath()
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            var processName = NativeMethods.GetExecutableFileName();
            var fileName = $"{fileNamePrefix}_{Path.GetFileName(processName)}_{version}";

            return Path.Combine(ProfileDirectory, fileName);
        }

        private string ProfileFileFullPath => lazyProfileFileFullPath.Value;
        
        /// <summary>
        /// Entries are compared against the start of each assembly's full name.
        /// </summary>
        private static readonly List<string> excludedAssemlyNamesFromPreload = new List<string>
        {
            "Microsoft.VisualStudio.DesignTools.WpfTap", // Can cause exception if not loaded while a debbuger is attached.
            "Microsoft.VisualStudio.Debugger.Runtime.Desktop",
            "Anonymously Hosted DynamicMethods Assembly",
            "Windows.Security", // Can cause deadlock or yet another hard to figure out bug and probably cause high memory load
            "Windows.Foundation" // may cause deadlock
        };

        private readonly Lazy<string> lazyProfileFileFullPath;

        private static readonly Lazy<AssemblyPreloader> lazyInstance = new Lazy<AssemblyPreloader>(() => new AssemblyPreloader());

        private const string fileNamePrefix = "PreloadProfile";
    }
}
