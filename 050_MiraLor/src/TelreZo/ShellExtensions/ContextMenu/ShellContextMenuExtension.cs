/*
 * Adds an Explorer context-menu entry that moves the selected files and folders into the root
 * folder reported by the local service. CanShowMenu fetches that root over the named pipe and
 * keeps it in rootFolder; CreateMenu fetches the localized caption; the click runs MoveToTelreZo,
 * which depends on the cached root. Every service call opens a fresh client, closes it on success
 * and aborts it on failure.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MiraLor.WCF;
using NativeWrappers.FileOperation;
using NativeWrappers.FileOperation.Exceptions;
using NativeWrappers.FileOperation.Flags;
using SharpShell.Attributes;
using SharpShell.SharpContextMenu;

namespace TelreZo.ShellExtensions.ContextMenu
{
    [ComVisible(true)]
    [COMServerAssociation(AssociationType.AllFilesAndFolders)]
    public class ShellContextMenuExtension : SharpContextMenu
    {
        /// <summary>
        /// Records each move so Explorer can undo it.
        /// </summary>
        private const FileOperationFlags DefaultMoveFileOperationFlags = FileOperationFlags.FOFX_ADDUNDORECORD;

        /// <summary>
        /// Used together as a pair when either localized error string is unavailable.
        /// </summary>
        private const string NonLocalizedMoveToErrorTitle = "Error";
        private const string NonLocalizedMoveToGeneralErrorMessage = "Some files could not be moved.";
        private string rootFolder;

        /// <summary>
        /// Also caches the root folder for MoveToTelreZo, which runs later from the menu click.
        /// </summary>
        protected override bool CanShowMenu()
        {
            var client = CreateServiceClient();
            try
            {
                rootFolder = client.GetRootFolder();
                // Closed before the path test, so an exception from PathIsInsideFolder reaches the
                // catch with a closed client, which Abort then discards.
                client.Close();
                // Shows the menu if at least one selected path lies outside the root; a null root
                // makes PathIsInsideFolder throw, so the catch hides the menu.
                return SelectedItemPaths.Any(x => !PathIsInsideFolder(x, rootFolder));
            }
            catch (Exception)
            {
                // Abort rather than Close, since Close on a faulted channel throws again.
                client.Abort();
                return false;
            }
        }

        protected override ContextMenuStrip CreateMenu()
        {
            var nonLocalizedMenuText = Localize("OSS_MoveToTelreZoShellContextMenu");
            // No menu is built when the service could not supply the caption.
            if (nonLocalizedMenuText == null)
                return null;

            // Create the menu strip.
            var menu = new ContextMenuStrip();

            //  Create a separator
            var separator = new ToolStripSeparator();
            menu.Items.Add(separator);

            var moveToTelreZoMenuItem = new ToolStripMenuItem
                                              {
                                                  Text = nonLocalizedMenuText,
                                                  Image = GetImageByName("icon_16"),
                                                  ImageScaling = ToolStripItemImageScaling.None
                                              };
            // Runs later, on click, using the rootFolder cached by CanShowMenu.
            moveToTelreZoMenuItem.Click += (sender, args) => MoveToTelreZo();
            menu.Items.Add(moveToTelreZoMenuItem);

            //  Create a separator
            separator = new ToolStripSeparator();
            menu.Items.Add(separator);

            //  Return the menu.
            return menu;
        }

        public static Image GetImageByName(string imageName)
        {
            var asm = Assembly.GetExecutingAssembly();
            // For "icon_16" this reads the embedded resource "<assembly name>.Images.icon_16.png",
            // so image files must be embedded under an Images folder.
            var fullImageName = asm.GetName().Name + ".Images." + imageName + ".png";
            return new Bitmap(asm.GetManifestResourceStream(fullImageName));
        }

        /// <summary>
        /// Returns null on any service failure; callers treat null as "text unavailable".
        /// </summary>
        private string Localize(string key)
        {
            var client = CreateServiceClient();
            try
            {
                var result = client.Localize(key);
                client.Close();
                return result;
            }
            catch (Exception)
            {
                client.Abort();
                return null;
            }
        }

        /// <summary>
        /// A new client each time, because a closed or aborted client cannot be reused.
        /// </summary>
        private static TelreZoServiceClient CreateServiceClient()
        {
            return new TelreZoServiceClient(new WpfServiceConfiguration());
        }

        private void MoveToTelreZo()
        {
            // Covers a failed root lookup as well as a root folder that has since been deleted.
            if (rootFolder == null || !Directory.Exists(rootFolder))
            {
                var title = Localize("ErrorTitle");
                var message = Localize("OSS_MoveToTelreZoTelreZoFolderMissing");

                if (title == null || message == null)
                {
                    title = NonLocalizedMoveToErrorTitle;
                    message = NonLocalizedMoveToGeneralErrorMessage;
                }

                ShowErrorMessage(message, title);
                return;
            }

            string firstMovedItemPath = null;
            foreach (var path in SelectedItemPaths)
            {
                var fileInfo = new FileInfo(path);
                // FullName normalizes the path first, so items already inside the root are skipped
                // even in a mixed selection.
                if (!PathIsInsideFolder(fileInfo.FullName, rootFolder))
                {
                    var destinationPath = Path.Combine(rootFolder, fileInfo.Name);
                    try
                    {
                        // MoveItem keeps the item's own name inside the root; a failure throws
                        // ShellOperationException, which skips that item and lets the loop go on.
                        using (var fileOperation = new FileOperation())
                        {
                            fileOperation.SetOperationFlags(DefaultMoveFileOperationFlags);
                            fileOperation.MoveItem(path, rootFolder, fileInfo.Name);
                            fileOperation.PerformOperations();
                        }

                        // Overwritten on every success, so after the loop it holds the destination
                        // of the last item moved.
                        firstMovedItemPath = destinationPath;    
                    }
                    catch (ShellOperationException)
                    {
                    }
                }
            }

            // Nothing is opened when no move succeeded.
            if (firstMovedItemPath != null)
                OpenFileUsingWindowsExplorer(firstMovedItemPath);
        }

        private void ShowErrorMessage(string errorMessage, string errorTitle)
        {
            MessageBox.Show(errorMessage,errorTitle,MessageBoxButtons.OK,MessageBoxIcon.Error);
        }

        private void OpenFileUsingWindowsExplorer(string path)
        {
            // Quoting keeps paths with spaces whole; /select opens the parent folder with the item
            // highlighted.
            var arg = "/select, \"" + path + "\"";
            System.Diagnostics.Process.Start("explorer.exe", arg);
        }

        private static bool PathIsInsideFolder(string path, string folder)
        {
            // Trailing separators are trimmed, so "C:\Sync\" becomes "C:\Sync". "C:\Sync\a.txt"
            // then matches and "C:\Sync2\a.txt" does not, because the prefix must end in a
            // separator; the comparison ignores case.
            var root = folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return path.Equals(root, StringComparison.OrdinalIgnoreCase)
                || path.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }
    }
}
