/*
 * Adds and removes a Windows Explorer navigation pane entry for the sync folder by writing
 * per-user registry keys, only on Windows 10 or later. Create first writes the class key under
 * Software\Classes\CLSID with its icon, shell32 server, instance data pointing at the folder and
 * shell folder flags. It then lists that class under the desktop namespace and hides it from the
 * desktop if the hide key exists. Delete removes the same two key trees and the hide value. The
 * CLSID constant ties all of these keys together, so changing it leaves entries already written
 * under the old value in place.
 */
using Microsoft.Win32;
using System;
using System.Reflection;

namespace SynchronizerApp.SystemRegistry
{
    public class NavigationPaneShortcut : INavigationPaneShortcut
    {
        private const string CLSID = "{554D4679-D625-4BCF-B640-A5062C3E8316}";
        private const string SynchronizerName = "TelreZo";

        private const string HideFromDesktopKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Explorer\HideDesktopIcons\NewStartPanel";

        private const string DefaultIconKeyName = "DefaultIcon";
        private const string IsPinnedToNameSpaceTreeRegistryName = "System.IsPinnedToNameSpaceTree";
        private const string SortOrderIndexRegistryName = "SortOrderIndex";
        private const string InProcServer32KeyName = "InProcServer32";
        private const string InstanceKeyName = "Instance";
        private const string CLSIDRegistryName = "CLSID";
        private const string InitPropertyBagKeyName = "InitPropertyBag";
        private const string AttributesRegistryName = "Attributes";
        private const string TargetFolderPathRegistryName = "TargetFolderPath";
        private const string ShellFolderKeyPath = "ShellFolder";
        private const string FolderValueFlagsRegistryName = "FolderValueFlags";

        private const byte pinnedToNamespaceTree = 0x01;
        private const byte hideFromDesktop = 0x01;
        private const byte sortOrderIndex = 0x42;
        private const byte FolderFileSystemAttributes = 0x11;
        private const byte PinFolderFlags = 0x28;
        private const uint ShellAttributes = 0xf080004d;

        private const string InstanceCLSIDValue = "{0E5AAE11-A475-4c5b-AB00-C66DE400274E}";
        private const string InProcServer32Value = @"%SYSTEMROOT%\system32\shell32.dll";

        private readonly string namespaceExtensionKeyPath = $@"Software\Classes\CLSID\{CLSID}";
        private readonly string namespaceRootKeyPath = $@"Software\Microsoft\Windows\CurrentVersion\Explorer\Desktop\NameSpace\{CLSID}";

        public void Create(string rootDirectory)
        {
            // A major version below 10 makes Create and Delete no-ops, so nothing is written or
            // removed on older Windows.
            if (Environment.OSVersion.Version.Major < 10)
            {
                return;
            }

            this.AddExtension(rootDirectory);
            this.RegisterExtensionInNamespaceRoot();
            this.HideExtensionFromDesktop();
        }

        public void Delete()
        {
            if (Environment.OSVersion.Version.Major < 10)
            {
                return;
            }

            // A 32-bit process on a 64-bit system opens the 64-bit registry view explicitly; every
            // other case keeps the process's default view. AddExtension makes the same choice, so
            // Delete removes the key from the view it was written to.
            var extensionView = Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess ? RegistryView.Registry64 : RegistryView.Default;
            using (var currentUser = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, extensionView))
            {
                // Missing keys are skipped, so Delete also works without an earlier or complete
                // Create.
                currentUser.DeleteSubKeyTree(namespaceExtensionKeyPath, false);
                currentUser.DeleteSubKeyTree(namespaceRootKeyPath, false);
            }

            // Opened, not created: if the hide key is absent there is nothing to remove.
            using (RegistryKey hideFromDesktopKey = Registry.CurrentUser.OpenSubKey(HideFromDesktopKeyPath, true))
            {
                if (hideFromDesktopKey == null)
                {
                    return;
                }

                hideFromDesktopKey.DeleteValue(CLSID, false);
            }
        }

        private void AddExtension(string rootDirectory)
        {
            var extensionView = Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess ? RegistryView.Registry64 : RegistryView.Default;
            using (var currentUser = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, extensionView))
            using (var extensionKey = currentUser.CreateSubKey(namespaceExtensionKeyPath))
            {
                // The unnamed default value holds the display name TelreZo.
                extensionKey.SetValue(string.Empty, SynchronizerName);
                extensionKey.SetValue(IsPinnedToNameSpaceTreeRegistryName, pinnedToNamespaceTree, RegistryValueKind.DWord);
                extensionKey.SetValue(SortOrderIndexRegistryName, sortOrderIndex, RegistryValueKind.DWord);

                using (var defalutIconKey = extensionKey.CreateSubKey(DefaultIconKeyName))
                {
                    // The icon location is the entry assembly's path with resource index 0, that
                    // is, its first icon.
                    defalutIconKey.SetValue(string.Empty, GetIconResource());
                }

                using (var inProcServer32Key = extensionKey.CreateSubKey(InProcServer32KeyName))
                {
                    // Stored as REG_EXPAND_SZ so %SYSTEMROOT% is expanded when the value is read
                    // instead of being used literally as a path.
                    inProcServer32Key.SetValue(string.Empty, InProcServer32Value, RegistryValueKind.ExpandString);
                }

                using (var instanceKey = extensionKey.CreateSubKey(InstanceKeyName))
                {
                    instanceKey.SetValue(CLSIDRegistryName, InstanceCLSIDValue);

                    using (var initPropertyBagKey = instanceKey.CreateSubKey(InitPropertyBagKeyName))
                    {
                        initPropertyBagKey.SetValue(AttributesRegistryName, FolderFileSystemAttributes, RegistryValueKind.DWord);
                        // This is where the entry is pointed at the sync folder passed to Create.
                        initPropertyBagKey.SetValue(TargetFolderPathRegistryName, rootDirectory);
                    }
                }

                using (var shellFolderKey = extensionKey.CreateSubKey(ShellFolderKeyPath))
                {
                    shellFolderKey.SetValue(FolderValueFlagsRegistryName, PinFolderFlags, RegistryValueKind.DWord);
                    // 0xf080004d is larger than int.MaxValue, so it is cast unchecked to a
                    // negative int with the same 32 bits, which SetValue then stores as a DWORD.
                    shellFolderKey.SetValue(AttributesRegistryName, unchecked((int)ShellAttributes), RegistryValueKind.DWord);
                }
            }
        }

        private string GetIconResource()
        {
            return $@"{Assembly.GetEntryAssembly().Location},0";
        }

        private void RegisterExtensionInNamespaceRoot()
        {
            // Creates the key if needed. Unlike the class key, this one is opened through the
            // process's default registry view.
            using (RegistryKey namespaceRootKey = Registry.CurrentUser.CreateSubKey(namespaceRootKeyPath))
            {
                namespaceRootKey.SetValue(string.Empty, SynchronizerName);
            }
        }

        private void HideExtensionFromDesktop()
        {
            // OpenSubKey instead of CreateSubKey: when the hide key does not exist, it is not
            // created and no hide value is written.
            using (RegistryKey hideFromDesktopKey = Registry.CurrentUser.OpenSubKey(HideFromDesktopKeyPath, true))
            {
                if (hideFromDesktopKey == null)
                {
                    return;
                }

                hideFromDesktopKey.SetValue(CLSID, hideFromDesktop, RegistryValueKind.DWord);
            }
        }
    }
}
