/*
 * Serves the shell context menu over WCF: it decides whether a menu shows for the selected paths,
 * builds its items and runs the one clicked. Every call reads the sync root again from the account
 * repository, and a missing or empty root gives no menu or a localized ErrorInfo fault.
 * GetMenuItems and ClickMenuItem agree on items only through their Id: 0 moves items into the root
 * and 1 shares a single file. Moves go through the shell file-operation wrapper, with undo flags
 * picked by OS version, and the last item moved is then shown selected in Explorer.
 */
using Synchronizer.Storage.Contracts;
using Synchronizer.WCF.Services.Exceptions;
using System.Reflection;
using System.ServiceModel;
using NativeWrappers.FileOperation;
using NativeWrappers.FileOperation.Exceptions;
using NativeWrappers.FileOperation.Flags;
using System;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OfficeSuite.Localization;
using Synchronizer.WCF.Services.DataContracts;

namespace Synchronizer.WCF.Services
{
    /// <summary>
    /// One instance serves every client, and calls run on WCF threads rather than being posted to a
    /// captured synchronization context.
    /// </summary>
    [ServiceBehavior(UseSynchronizationContext = false, InstanceContextMode = InstanceContextMode.Single)]
    public class ContextMenuService : IContextMenuService
    {
        /// <summary>
        /// Undo-record flag used from Windows 8 on; GetMoveFileOperationFlagsForOS chooses between
        /// this and the next constant.
        /// </summary>
        private const FileOperationFlags DefaultMoveFileOperationFlags =
           FileOperationFlags.FOFX_ADDUNDORECORD;

        private const FileOperationFlags DefaultMoveFileOperationFlagsWin7 =
            FileOperationFlags.FOF_ALLOWUNDO;

        private readonly IAccountInfoRepository accountInfoRepository;
        private readonly IFileShareService fileShareService;

        public ContextMenuService(
            IAccountInfoRepository accountInfoRepository,
            IFileShareService fileShareService)
        {
            this.accountInfoRepository = accountInfoRepository;
            this.fileShareService = fileShareService;
        }

        public bool CanShowContextMenu(string[] selectedPaths)
        {
            // An empty selection never gets a menu, even when a root is set.
            if (selectedPaths.Length == 0)
            {
                return false;
            }

            var rootFolder = GetRootFolder();
            return !string.IsNullOrEmpty(rootFolder);
        }

        public IEnumerable<MenuItem> GetMenuItems(string[] selectedPaths)
        {
            var rootFolder = GetRootFolder();
            if (string.IsNullOrEmpty(rootFolder))
            {
                var errorTitle = LocalizersRegistry.Localize("ErrorTitle");
                var errorMessage = LocalizersRegistry.Localize("OSS_ErrorTelreZoIsNotStarted");
                throw new FaultException<ErrorInfo>(
                    new ErrorInfo { Message = errorMessage, Title = errorTitle });
            }

            var menuItems = new List<MenuItem>();

            // True when at least one path lies outside the root, so a mixed selection offers Move.
            // An empty selection gives false here and ends with an empty list.
            var canMoveToTelrezo =
                    selectedPaths.Any(x => !PathIsInsideRootFolder(x, rootFolder));

            if (canMoveToTelrezo)
            {
                var moveText = LocalizersRegistry.Localize("OSS_MoveToTelreZoShellContextMenu");
                var icon = GetImageByName("icon_16");
                var menuItem = new MenuItem { Id = 0, Text = moveText, Icon = icon };
                menuItems.Add(menuItem);
            }
            else if (selectedPaths.Length == 1)
            {
                // Reached only when every selected path is inside the root. The item is offered
                // only for an existing file there, so a folder or the root itself gets none.
                var firstSelectedItem = selectedPaths.First();
                var canCopyShareableLink =
                        PathIsInsideRootFolder(firstSelectedItem, rootFolder) && File.Exists(firstSelectedItem);
                if (canCopyShareableLink)
                {
                    var copyLinkText = LocalizersRegistry.Localize("OSS_CopyShareableLinkShellContextMenu");
                    var icon = GetImageByName("icon_16");
                    var menuItem = new MenuItem { Id = 1, Text = copyLinkText, Icon = icon };
                    menuItems.Add(menuItem);
                }
            }

            return menuItems;
        }

        /// <summary>
        /// Case-insensitive prefix test that needs a separator after the root. Example: root
        /// "C:\Sync\" trims to "c:\sync", so "C:\Sync\a.txt" and "C:\Sync" match but
        /// "C:\Syncer\a.txt" does not.
        /// </summary>
        private static bool PathIsInsideRootFolder(string path, string rootFolder)
        {
            var root = rootFolder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).ToLower();
            var lowerPath = path.ToLower();
            return lowerPath == root || lowerPath.StartsWith(root + Path.DirectorySeparatorChar);
        }

        public void ClickMenuItem(string[] selectedPaths, int menuItemId)
        {
            // Ids match those built in GetMenuItems; any other id does nothing.
            switch (menuItemId)
            {
                case 0:
                    MoveToTelrezo(selectedPaths);
                    break;
                case 1:
                    CopyShareLink(selectedPaths);
                    break;
            }
        }

        private void CopyShareLink(string[] selectedPaths)
        {
            // Acts only on a single path, as GetMenuItems offers; other counts do nothing.
            if (selectedPaths.Length == 1)
            {
                var firstSelectedItem = selectedPaths.First();
                try
                {
                    fileShareService.ShareFile(firstSelectedItem, CancellationToken.None);
                }
                catch (FileNotSyncedException)
                {
                    // A file the sync does not know gets its own message, and any other failure
                    // becomes a generic share-failed fault. Both are ErrorInfo faults, matching
                    // the contract's FaultContract type.
                    var errorTitle = LocalizersRegistry.Localize("ErrorTitle");
                    var errorMessage = string.Format(LocalizersRegistry.Localize("OSS_FileNotSyncedError"), firstSelectedItem);
                    throw new FaultException<ErrorInfo>(
                        new ErrorInfo { Message = errorMessage, Title = errorTitle });
                }
                catch (Exception)
                {
                    var errorTitle = LocalizersRegistry.Localize("ErrorTitle");
                    var errorMessage = string.Format(LocalizersRegistry.Localize("OSS_ShareFileFailed"), firstSelectedItem);
                    throw new FaultException<ErrorInfo>(
                        new ErrorInfo { Message = errorMessage, Title = errorTitle });
                }
            }
        }

        private string GetRootFolder()
        {
            // A null account gives a null root, which callers treat as "not started".
            var account = accountInfoRepository.Read();
            return account?.Path;
        }

        private static byte[] GetImageByName(string imageName)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // The name is built from the assembly name: for "icon_16" it is "<assembly
            // name>.Images.icon_16.png".
            var resource = $"{assembly.GetName().Name}.Images.{imageName}.png";
            Stream stream = assembly.GetManifestResourceStream(resource);
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        private void MoveToTelrezo(string[] selectedItemPaths)
        {
            var rootFolder = GetRootFolder();
            // The root must also exist on disk, because each move targets it directly.
            if (string.IsNullOrEmpty(rootFolder) || !Directory.Exists(rootFolder))
            {
                var errorTitle = LocalizersRegistry.Localize("ErrorTitle");
                var errorMessage = LocalizersRegistry.Localize("OSS_MoveToTelreZoTelreZoFolderMissing");
                throw new FaultException<ErrorInfo>(
                    new ErrorInfo { Message = errorMessage, Title = errorTitle });
            }

            // Holds the target of the last successful move. It stays null when every item was
            // skipped or failed, and Explorer is then not opened.
            string destPath = null;

            foreach (var itemPath in selectedItemPaths)
            {
                // FileInfo.FullName gives an absolute path, so relative inputs are compared
                // correctly against the root.
                var fileInfo = new FileInfo(itemPath);

                if (PathIsInsideRootFolder(fileInfo.FullName, rootFolder))
                {
                    continue;
                }

                // Used only to select the moved item in Explorer; the move itself keeps the source
                // name in the root.
                var target = Path.Combine(rootFolder, fileInfo.Name);
                try
                {
                    // Each item gets its own operation, so one failing item does not stop the
                    // rest.
                    using (var fileOperation = new FileOperation())
                    {
                        var flags = GetMoveFileOperationFlagsForOS();
                        fileOperation.SetOperationFlags(flags);

                        fileOperation.MoveItem(itemPath, rootFolder, fileInfo.Name);
                        fileOperation.PerformOperations();
                    }
                    destPath = target;
                }
                catch (ShellOperationException)
                {
                    // A failed move skips only this item, and destPath keeps the last success.
                    continue;
                }
            }

            if (destPath != null)
            {
                OpenFileUsingWindowsExplorer(destPath);
            }
        }

        private FileOperationFlags GetMoveFileOperationFlagsForOS()
        {
            var osVersion = Environment.OSVersion.Version;

            // Version 6.1 gives the Windows 7 flags; 6.2 or 10.0 give the undo-record flag.
            var onWindows8OrHigher = osVersion.Major > 6 || (osVersion.Major == 6 && osVersion.Minor >= 2);

            return onWindows8OrHigher ? DefaultMoveFileOperationFlags : DefaultMoveFileOperationFlagsWin7;
        }

        private void OpenFileUsingWindowsExplorer(string path)
        {
            // "/select," opens the containing folder with the item highlighted.
            var arguments = $"/select, \"{path}\"";
            System.Diagnostics.Process.Start("explorer.exe", arguments);
        }

    }
}
