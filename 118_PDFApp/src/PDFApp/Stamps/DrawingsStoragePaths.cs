/*
 * Works out where drawings and their index file live: a Drawings folder under the user
 * configuration data path, with a subfolder named by account id while a user is logged in. The
 * DirectoryInfo getters create missing folders on each read. The file path properties built on
 * them therefore do so too.
 */
using MiraLor;
using MiraLor.BrivoVia;
using MiraLor.Utils;
using System;

namespace PDFApp.Stamps
{
    internal static class DrawingsStoragePaths
    {
        #region "Constants"

        public const string IndexFileName = "Index";
        public const string DrawingsDirName = "Drawings";

        #endregion

        #region "Public properties"

        /// <summary>
        /// False when there is no current user, as well as when the user is not logged in.
        /// </summary>
        public static bool IsUserLogged
        {
            get
            {
                return BrivoVia.Instance.CurrentUser?.IsLogged ?? false;
            }
        }

        public static string DefaultPath
        {
            get
            {
                return System.IO.Path.Combine(ApplicationEx.ConfigurationUserDataPath, DrawingsDirName);
            }
        }

        /// <summary>
        /// Builds the same path as Location but only as a string, without creating any folder.
        /// </summary>
        public static string UserAccountPath
        {
            get
            {
                if (!IsUserLogged)
                {
                    return DefaultPath;
                }
                else
                {
                    var accountId = BrivoVia.Instance.CurrentUser.AccountId;
                    return System.IO.Path.Combine(DefaultPath, accountId);
                }
            }
        }

        public static System.IO.DirectoryInfo Location
        {
            get
            {
                if (!IsUserLogged)
                {
                    return DefaultLocation;
                }
                else
                {
                    var accountId = BrivoVia.Instance.CurrentUser.AccountId;
                    // The account folder sits inside DefaultLocation, whose getter creates the
                    // Drawings folder first.
                    var info = new System.IO.DirectoryInfo(System.IO.Path.Combine(DefaultLocation.FullName, accountId));
                    if (!info.Exists)
                    {
                        info.Create();
                    }
                    return info;
                }
            }
        }

        public static System.IO.DirectoryInfo DefaultLocation
        {
            get
            {
                var info = new System.IO.DirectoryInfo(DefaultPath);
                if (!info.Exists)
                {
                    info.Create();
                }
                return info;
            }
        }

        /// <summary>
        /// When nobody is logged in this equals DefaultIndexFilePath, which
        /// DrawingsStorageIndexFactory loads as DrawingsStorageIndex rather than
        /// SyncedDrawingsStorageIndex.
        /// </summary>
        public static string ActiveIndexFilePath
        {
            get
            {
                return System.IO.Path.Combine(Location.FullName, IndexFileName);
            }
        }

        public static string DefaultIndexFilePath
        {
            get
            {
                return System.IO.Path.Combine(DefaultLocation.FullName, IndexFileName);
            }
        }

        #endregion
    }
}
