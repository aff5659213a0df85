/*
 * Reports, through telemetry and the release log, a packaged app whose publisher id is in neither
 * the store list nor the sideloading list. TrackDeploymentId runs the check only when
 * HasPackageIdentity finds a package identity, and that check returns false on Windows 7 or lower
 * without calling the native API.
 */
using QuareFen.Telemetry;
using System;
using System.Runtime.InteropServices;
using System.Linq;
using Windows.Foundation.Metadata;
using QuareFen.Windows;

namespace MiraLor.Deployment;

internal static class DeploymentMonitoring
{
   private static readonly string[] QuareFenPublisherIds_MicrosoftStore = ["STORE_PUBLISHER_ID"];
   private static readonly string[] QuareFenPublisherIds_SideLoading = ["SIDELOAD_PUBLISHER_ID_1", "SIDELOAD_PUBLISHER_ID_2"];

   [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
   private static extern int GetCurrentPackageFullName(
      ref int packageFullNameLength,
      System.Text.StringBuilder packageFullName);

   /// <summary>
   /// Value GetCurrentPackageFullName returns when the calling process has no package identity; any
   /// other return counts as packaged.
   /// </summary>
   private const long APPMODEL_ERROR_NO_PACKAGE = 15700L;

   internal static void TrackDeploymentId(ITelemetry telemetry)
   {
      if (HasPackageIdentity())
      {
         TrackDeploymentIdCore(telemetry);
      }
   }

   private static void TrackDeploymentIdCore(ITelemetry telemetry)
   {
      // Guards the package access below so it runs only where the Windows.ApplicationModel.Package
      // type exists.
      if (ApiInformation.IsTypePresent("Windows.ApplicationModel.Package"))
      {
         var publisherId = MSPackage.Current.Id.PublisherId;
         // An id found in either list stays silent; only an id missing from both is reported.
         if (! QuareFenPublisherIds_MicrosoftStore.Contains(publisherId) &&
             ! QuareFenPublisherIds_SideLoading.Contains(publisherId))
         {
            string desc = "Publisher id was not found: " + publisherId;
            telemetry.SendMessage(desc, SeverityLevel.Error, false);
            QuareFen.Logging.Log.WriteRelease(nameof(DeploymentMonitoring), desc);
         }
      }
   }

   private static bool HasPackageIdentity()
   {
      if (IsWindows7OrLower)
      {
         return false;
      }

      var length = 0;

      var sb = new System.Text.StringBuilder(0);
      // This first call passes an empty buffer only to learn the needed length through the ref
      // argument; its return value is ignored.
      GetCurrentPackageFullName(ref length, sb);

      sb = new System.Text.StringBuilder(length);
      return GetCurrentPackageFullName(ref length, sb) != APPMODEL_ERROR_NO_PACKAGE;
   }

   private static bool IsWindows7OrLower
   {
      get
      {
         int versionMajor = Environment.OSVersion.Version.Major;
         int versionMinor = Environment.OSVersion.Version.Minor;
         // Windows 7 reports 6.1, giving 6 + 1/10 = 6.1 and true; 6.2 gives false.
         double version = versionMajor + (double)versionMinor / 10;
         return version <= 6.1;
      }
   }
}
