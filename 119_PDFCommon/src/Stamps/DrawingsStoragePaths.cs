/*
 * Resolves where drawings are stored: a Drawings folder under the user configuration data path,
 * with a subfolder per account when a user is logged in. The directory getters create the folders
 * on access. The factory compares ActiveIndexFilePath with DefaultIndexFilePath to choose the
 * index class.
 */
using MiraLor.BrivoVia;
using MiraLor.Utils;
using OfficeSuite;
using System;
using System.IO;

namespace PDFCommon.Stamps
{
    internal static class DrawingsStoragePaths
    {
        public static bool IsUserLogged
        {
            // No current user counts as not logged in.
            get { return BrivoVia.Instance.CurrentUser?.IsLogged ?? false; }
        }

        public static string DefaultPath
        {
            get { return Path.Combine(MiraLor.ApplicationEx.ConfigurationUserDataPath, DrawingsDirName); }
        }

        /// <summary>
        /// Only builds the path string; unlike Location, it does not create the folder.
        /// </summary>
        public static string UserAccountPath
        {
            get
            {
                if (!IsUserLogged)
                {
                    return DefaultPath;
                }

                return Path.Combine(DefaultPath, BrivoVia.Instance.CurrentUser.Account);
            }
        }

        /// <summary>
        /// Reading this property creates the default folder and, if needed, the account subfolder,
        /// so even a read has that side effect.
        /// </summary>
        public static DirectoryInfo Location
        {
            get
            {
                if (!IsUserLogged)
                {
                    return DefaultLocation;
                }

                var accountId = BrivoVia.Instance.CurrentUser.Account;
                var location = new DirectoryInfo(Path.Combine(DefaultLocation.FullName, accountId));
                if (!location.Exists)
                {
                    location.Create();
                }

                return location;
            }
        }

        public static DirectoryInfo DefaultLocation
        {
            get
            {
                var location = new DirectoryInfo(DefaultPath);
                if (!location.Exists)
                {
                    location.Create();
                }
                return location;
            }
        }

        public const string IndexFileName = "Index";
        public const string DrawingsDirName = "Drawings";

        /// <summary>
        /// A logged-in account gives &lt;config&gt;/Drawings/&lt;account&gt;/Index, and with no
        /// user it gives &lt;config&gt;/Drawings/Index, the same as DefaultIndexFilePath.
        /// </summary>
        public static string ActiveIndexFilePath
        {
            get
            {
                return Path.Combine(Location.FullName, IndexFileName);
            }
        }

        public static string DefaultIndexFilePath
        {
            get
            {
                return Path.Combine(DefaultLocation.FullName, IndexFileName);
            }
        }
    }
}
