/*
 * Accepts files dragged from the shell onto a window and passes their paths to a subclass.
 * DragEnter checks the data object for a file-drop handle and stores in canDrop whether it holds
 * any files. DragOver answers from that flag, and DragLeave clears it. Drop reads the data again
 * without using the flag and hands the collected paths to OnFileListDroppped.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace OfficeSuite.Mail.Ole32
{
    public abstract class FileListDropTarget : IDropTarget
    {
        /// <summary>
        /// Set by DragEnter and cleared by DragLeave, so DragOver can answer without querying the
        /// data object on each mouse move.
        /// </summary>
        private bool canDrop;

        protected abstract void OnFileListDroppped(string[] files);

        /// <summary>
        /// Requests the file-drop format as a global memory handle, the medium that carries an
        /// HDROP.
        /// </summary>
        private FORMATETC GetFormatEtc()
        {
            return new FORMATETC()
            {
                cfFormat = NativeMethods.CF_HDROP,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                tymed = TYMED.TYMED_HGLOBAL
            };
        }

        public void DragEnter(
            IDataObject dataObject,
            int grfKeyState,
            Point pt,
            ref int pdwEffect)
        {
            try
            {
                // Reset first, so a data object without files, or one whose query throws, leaves
                // the drop refused.
                canDrop = false;
                var fmtetc = GetFormatEtc();
                if (dataObject.QueryGetData(ref fmtetc) == NativeMethods.S_OK)
                {
                    dataObject.GetData(ref fmtetc, out STGMEDIUM medium);
                    try
                    {
                        IntPtr hDrop = medium.unionmember;
                        // An index of -1 with a null buffer makes DragQueryFile return the number
                        // of files in the drop rather than a name.
                        int cnt = NativeMethods.DragQueryFile(new HandleRef(this, hDrop), -1, null, 0);
                        canDrop = cnt > 0;
                    }
                    finally
                    {
                        // The medium returned by GetData belongs to the caller and must be
                        // released even if reading the count fails.
                        NativeMethods.ReleaseStgMedium(ref medium);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void DragLeave()
        {
            canDrop = false;
        }

        public void DragOver(
            int grfKeyState,
            Point pt,
            ref int pdwEffect)
        {
            pdwEffect = (int)DROPEFFECT.DROPEFFECT_NONE;
            if (canDrop)
            {
                pdwEffect = (int)DROPEFFECT.DROPEFFECT_COPY;
            }
        }

        public void Drop(
            IDataObject dataObject,
            int grfKeyState,
            Point pt,
            ref int pdwEffect)
        {
            pdwEffect = (int)DROPEFFECT.DROPEFFECT_NONE;
            try
            {
                var fmtetc = GetFormatEtc();
                if (dataObject.QueryGetData(ref fmtetc) == NativeMethods.S_OK)
                {
                    dataObject.GetData(ref fmtetc, out STGMEDIUM medium);
                    string[] files;
                    try
                    {
                        IntPtr hDrop = medium.unionmember;
                        int cnt = NativeMethods.DragQueryFile(new HandleRef(this, hDrop), -1, null, 0);
                        files = new string[cnt];
                        for (int i = 0; i < cnt; i++)
                        {
                            // With a null buffer, the call returns the path length in characters
                            // without the terminating null, which is why the builder gets one
                            // extra slot; a 12-character path gets capacity 13.
                            int len = NativeMethods.DragQueryFile(new HandleRef(this, hDrop), i, null, 0);
                            if (len > 0)
                            {
                                var filePath = new System.Text.StringBuilder(len + 1);
                                if (NativeMethods.DragQueryFile(new HandleRef(this, hDrop), i, filePath, filePath.Capacity) > 0)
                                {
                                    files[i] = filePath.ToString();
                                }
                            }
                        }

                        // Count() is the array length, equal to cnt, so entries whose path could
                        // not be read stay null in the array passed on.
                        if (files.Count() > 0)
                        {
                            pdwEffect = (int)DROPEFFECT.DROPEFFECT_COPY;
                            OnFileListDroppped(files);
                        }
                    }
                    finally
                    {
                        NativeMethods.ReleaseStgMedium(ref medium);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
