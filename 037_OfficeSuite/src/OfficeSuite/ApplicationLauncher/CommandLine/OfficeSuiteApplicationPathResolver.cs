/*
 * Turns a module, an executable name or a file extension into a full executable path by joining a
 * base directory with a file name. The parameterless constructor uses
 * DirectoryUtils.AssemblyDirectory as that base. Each Resolve method looks up a file name and
 * passes it to GetFullPath, and it throws InvalidOperationException when its lookup finds no
 * application.
 */
using System;
using System.IO;

using QuareFen.Modules;
using MiraLor.Utils;

namespace OfficeSuite.ApplicationLauncher.CommandLine
{
    public class OfficeSuiteApplicationPathResolver
    {
        private readonly string basePath;

        public OfficeSuiteApplicationPathResolver() : this(DirectoryUtils.AssemblyDirectory) { }

        public OfficeSuiteApplicationPathResolver(string basePath)
        {
            this.basePath = basePath;
        }

        public string ResolveByModuleType(Modules module)
        {
            string fileName = OfficeSuiteApplications.GetExeFileName(module);

            if (fileName == null)
            {
                throw new InvalidOperationException($"Module {module} is not supported.");
            }

            return GetFullPath(fileName);
        }

        public string ResolveByExecutableName(string exeFileName)
        {
            // A null name fails this check and throws here, before Trim is reached.
            if (OfficeSuiteUWPLauncherApplications.SupportsApplication(exeFileName) == false)
            {
                throw new InvalidOperationException("Unsupported application type.");
            }
            // SupportsApplication trims before matching, so " PDF.exe " passes the check and has
            // to be trimmed here as well to give a usable path.
            return GetFullPath(exeFileName.Trim());
        }

        public string ResolveByFileExtension(string fileExtension)
        {
            // No null check is needed here because this lookup throws for an unknown extension.
            string fileName = OfficeSuiteUWPLauncherApplications.GetExeFileName(fileExtension);
            return GetFullPath(fileName);
        }

        private string GetFullPath(string exeFileName)
        {
            return Path.Combine(this.basePath, exeFileName);
        }
    }
}
