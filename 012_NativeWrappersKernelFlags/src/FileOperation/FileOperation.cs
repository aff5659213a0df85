using System;
using System.Runtime.InteropServices;
using NativeWrappers.FileOperation.Exceptions;
using NativeWrappers.FileOperation.Flags;

namespace NativeWrappers.FileOperation
{
    /// <summary>
    /// The shell's IFileOperation: operations are queued, then run together by PerformOperations, with
    /// the shell's own progress, undo and conflict handling. Every failure is a ShellOperationException.
    /// </summary>
    public sealed class FileOperation : IDisposable
    {
        private static readonly Guid FileOperationClassId = new Guid("3ad05575-8857-4850-9277-11b85bdb8e09");
        private static readonly Guid ShellItemInterfaceId = new Guid("43826d1e-e718-42ee-bc55-a1e261c37bfe");

        private IFileOperation fileOperation;

        public FileOperation()
        {
            fileOperation = (IFileOperation)Activator.CreateInstance(Type.GetTypeFromCLSID(FileOperationClassId));
        }

        public void SetOperationFlags(FileOperationFlags flags) => Call(() => fileOperation.SetOperationFlags((uint)flags), "set the operation flags");

        public void MoveItem(string sourcePath, string destinationFolder, string newName)
        {
            object source = CreateShellItem(sourcePath);
            object destination = CreateShellItem(destinationFolder);
            Call(() => fileOperation.MoveItem(source, destination, newName, IntPtr.Zero), $"queue the move of '{sourcePath}'");
        }

        public void PerformOperations() => Call(() => fileOperation.PerformOperations(), "perform the operations");

        public void Dispose()
        {
            if (fileOperation != null)
            {
                Marshal.FinalReleaseComObject(fileOperation);
                fileOperation = null;
            }
        }

        private static object CreateShellItem(string path)
        {
            int result = SHCreateItemFromParsingName(path, IntPtr.Zero, ShellItemInterfaceId, out object item);
            if (result < 0)
            {
                throw new ShellOperationException($"Cannot open '{path}' as a shell item.", result);
            }

            return item;
        }

        private static void Call(Action call, string what)
        {
            try
            {
                call();
            }
            catch (COMException e)
            {
                throw new ShellOperationException($"The shell could not {what}: {e.Message}", e.HResult);
            }
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = true)]
        private static extern int SHCreateItemFromParsingName(string path, IntPtr bindContext, [MarshalAs(UnmanagedType.LPStruct)] Guid interfaceId, [MarshalAs(UnmanagedType.Interface)] out object item);

        /// <summary>
        /// The interface's methods in their table order; those before PerformOperations that are never
        /// called only hold their places.
        /// </summary>
        [ComImport]
        [Guid("947aab5f-0a5c-4c13-b4d6-4bf7836fc9f8")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IFileOperation
        {
            void Advise(IntPtr sink, out uint cookie);
            void Unadvise(uint cookie);
            void SetOperationFlags(uint flags);
            void SetProgressMessage([MarshalAs(UnmanagedType.LPWStr)] string message);
            void SetProgressDialog(IntPtr progressDialog);
            void SetProperties(IntPtr properties);
            void SetOwnerWindow(IntPtr owner);
            void ApplyPropertiesToItem(IntPtr item);
            void ApplyPropertiesToItems(IntPtr items);
            void RenameItem(IntPtr item, [MarshalAs(UnmanagedType.LPWStr)] string newName, IntPtr sink);
            void RenameItems(IntPtr items, [MarshalAs(UnmanagedType.LPWStr)] string newName);
            void MoveItem([MarshalAs(UnmanagedType.Interface)] object item, [MarshalAs(UnmanagedType.Interface)] object destinationFolder, [MarshalAs(UnmanagedType.LPWStr)] string newName, IntPtr sink);
            void MoveItems(IntPtr items, IntPtr destinationFolder);
            void CopyItem(IntPtr item, IntPtr destinationFolder, [MarshalAs(UnmanagedType.LPWStr)] string copyName, IntPtr sink);
            void CopyItems(IntPtr items, IntPtr destinationFolder);
            void DeleteItem(IntPtr item, IntPtr sink);
            void DeleteItems(IntPtr items);
            void NewItem(IntPtr destinationFolder, uint fileAttributes, [MarshalAs(UnmanagedType.LPWStr)] string name, [MarshalAs(UnmanagedType.LPWStr)] string templateName, IntPtr sink);
            void PerformOperations();
        }
    }
}
