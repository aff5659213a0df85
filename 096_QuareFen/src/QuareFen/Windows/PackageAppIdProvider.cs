/*
 * Maps each known ProcessType to the application ID string used for it and throws
 * ArgumentException for anything unmapped.
 */
using QuareFen.Windows.Diagnostics;
using System;
using System.Collections.Generic;

namespace QuareFen.Windows
{
    internal class PackageAppIdProvider
    {
        /// <summary>
        /// Two keys share one value: PdfEditor and PdfTabsHost both map to "GalleTra". Any process
        /// type missing here, not only Unknown, makes GetAppId throw.
        /// </summary>
        private static Dictionary<ProcessType, string> AppIds = new Dictionary<ProcessType, string>()
        {
            { ProcessType.ApplicationLauncher, "ApplicationLauncher" },
            { ProcessType.Mail, "ElranexMail" },
            { ProcessType.PdfEditor, "GalleTra" },
            { ProcessType.PdfViewer, "Pdf" },
            { ProcessType.Slides, "ElranexSlides" },
            { ProcessType.Sheets, "TaldeTra" },
            { ProcessType.Documents, "ElranexDocs" },
            { ProcessType.TelreZo, "TelreZo" },
            { ProcessType.Collaboration, "Collaboration" },
            { ProcessType.ManagementService, "ServiceHost" },
            { ProcessType.AppCenter, "AppCenter" },
            { ProcessType.Notifier, "Notifier" },
            { ProcessType.DraraTorLauncher, "DraraTorLauncher" },
            { ProcessType.PdfTabsHost, "GalleTra" },
            { ProcessType.ElranexPhotos, "ElranexPhotos" },
        };

        /// <summary>
        /// Unknown is rejected first with its own message. Any other value is looked up, and a
        /// missing entry throws instead of returning null, so callers get either an ID or an
        /// exception.
        /// </summary>
        public static string GetAppId(ProcessType processType)
        {
            if (processType == ProcessType.Unknown)
                throw new ArgumentException($"The provided process type is '{ProcessType.Unknown}'. Please provide a valid process type.");

            if (AppIds.TryGetValue(processType, out var appId))
                return appId;

            throw new ArgumentException($"The provided process type '{processType}' does not have a corresponding Application ID.");
        }
    }
}
