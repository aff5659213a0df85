using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using QuareFen;
using QuareFen.Localization.Resources;
using QuareFen.Logging;

namespace MiraLor
{
    public class PrinterPropertiesDialog
    {
        /// <summary>
        /// Keyed by printer name. Entries are never removed, so a printer's sizes are read from the
        /// driver once per process.
        /// </summary>
        readonly static Dictionary<string, PrinterSettings.PaperSizeCollection> paperSizesCache
            = new Dictionary<string, PrinterSettings.PaperSizeCollection>();

        [DllImport("winspool.Drv", EntryPoint = "DocumentPropertiesW", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]

        public static extern int DocumentProperties(IntPtr hwnd, IntPtr hPrinter, [MarshalAs(UnmanagedType.LPWStr)] string pDeviceName, IntPtr pDevModeOutput, IntPtr pDevModeInput, int fMode);
        private const int DM_OUT_BUFFER = 14;

        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        private static extern bool GlobalUnlock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        private static extern bool GlobalFree(IntPtr hMem);

        public static void GetPrinterProperties(PrinterSettings printerSettings, IntPtr pHandle)
        {
            if (printerSettings != null)
            {
                IntPtr hDevMode = printerSettings.GetHdevmode();
                if (hDevMode != IntPtr.Zero)
                {
                    IntPtr pDevMode = GlobalLock(hDevMode);

                    if (pDevMode != IntPtr.Zero)
                    {
                        int fMode = 0; // Use MOde to specify how to use the input location
                        // With fMode zero, DocumentProperties returns the DEVMODE size in bytes
                        // the driver needs.
                        int SizeNeeded = DocumentProperties(pHandle, IntPtr.Zero, printerSettings.PrinterName, IntPtr.Zero, pDevMode, fMode);
                        if (SizeNeeded > 0)
                        {
                            IntPtr _hDevMode = System.Runtime.InteropServices.Marshal.AllocHGlobal(SizeNeeded);
                            if (_hDevMode != IntPtr.Zero)
                            {
                                // DM_IN_BUFFER | DM_OUT_BUFFER: the driver fills the buffer without a dialog.
                                if (DocumentProperties(pHandle, IntPtr.Zero, printerSettings.PrinterName, _hDevMode, pDevMode, 10) > 0)
                                {
                                    printerSettings.SetHdevmode(_hDevMode);

                                    printerSettings.DefaultPageSettings.SetHdevmode(_hDevMode);
                                }

                                System.Runtime.InteropServices.Marshal.FreeHGlobal(_hDevMode);

                            }
                        }
                    }

                    // GetHdevmode hands back a copy owned by the caller, so it is unlocked and
                    // freed here on every path that obtained one.
                    GlobalUnlock(hDevMode);
                    GlobalFree(hDevMode);
                }

            }

        }

        /// <summary>
        /// asynchronously retrieves the paper sizes for the default printer, or for the argument printer provided by <paramref name="printerName"/>
        /// If there's no default printer, an arbitrary paper size collection is returned by derivation
        /// </summary>
        /// <remarks>
        /// This method should be called in WORKER thread, in order to avoid main thread blockade.
        /// </remarks>
        /// <param name="printerName"></param>
        /// <returns></returns>
        public static async Task<PrinterSettings.PaperSizeCollection> GetPaperSizesAsync(string printerName = null)
            => await Task.Run(() => GetPaperSizes(printerName)).ConfigureAwait(false);

        /// <summary>
        /// synchronously retrieves the paper sizes for the default printer, or for the argument printer provided by <paramref name="printerName"/>
        /// If there's no default printer, an arbitrary paper size collection is returned by derivation
        /// </summary>
        public static PrinterSettings.PaperSizeCollection GetPaperSizes(string printerName = null)
        {
            // The driver query runs inside the lock, so concurrent callers wait on each other
            // rather than query the same printer twice.
            lock (paperSizesCache)
            {
                // A null name means the default printer. It is never cached, so each call queries
                // the default printer again.
                if (printerName is null || !paperSizesCache.TryGetValue(printerName, out var paperSizesCollection))
                {
                    paperSizesCollection = GetPaperSizesPrv(printerName);

                    if (printerName is not null)
                        paperSizesCache[printerName] = paperSizesCollection;
                }

                return paperSizesCollection;
            }
        }

        /// <summary>
        /// synchronously retrieves the paper sources for the default printer, or for the argument printer provided by <paramref name="printerName"/>
        /// If there's no default printer, an arbitrary paper source collection is returned by derivation
        /// </summary>
        public static PrinterSettings.PaperSourceCollection GetPaperSources(string printerName)
            => GetPrinterCollection(printDocument => printDocument.PrinterSettings.PaperSources, 
                () => new PrinterSettings.PaperSourceCollection(new PaperSource[] { }), printerName);

        /// <summary>
        /// First the named printer is tried. If it is invalid or throws, the default printer is
        /// tried. If that also throws, the caller-supplied default collection is returned. caller
        /// only labels the log entry.
        /// </summary>
        public static T GetPrinterCollection<T>(Func<PrintDocument, T> getCollection,
            Func<T> getDefaultCollection, string printerName = null, [CallerMemberName] string caller = null)
        {
            if (printerName is not null)
                try
                {
                    var printDoc = new PrintDocument();

                    printDoc.PrinterSettings.PrinterName = printerName;

                    // An invalid named printer falls through to the default printer's collection
                    // without logging.
                    if (printDoc.PrinterSettings.IsValid)
                        return getCollection(printDoc);
                }
                catch (Exception e)
                {
                    Log.WriteError(caller, $"{e}");

                    if (AppConfiguration.ShowDebugCommands)
                        GaldeTix.Show(e.Message);
                }

            try
            {
                var printDoc = new PrintDocument();

                return getCollection(printDoc);
            }
            catch (Exception e)
            {
                Log.WriteError(caller, $"{e}");

                if (AppConfiguration.ShowDebugCommands)
                    GaldeTix.Show(e.Message);

                return getDefaultCollection();
            }
        }

        public static DialogResult OpenPrinterPropertiesDialog(PrinterSettings printerSettings, IntPtr pHandle)
        {
            DialogResult result = DialogResult.Cancel;
            IntPtr hDevMode = printerSettings.GetHdevmode();

            IntPtr pDevMode = GlobalLock(hDevMode);

            int fMode = 0; // Use MOde to specify how to use the input location
            // The first call sizes the output buffer. The second call, in DM_OUT_BUFFER mode, lets
            // the driver write the edited DEVMODE into it.
            int sizeNeeded = DocumentProperties(pHandle, IntPtr.Zero, printerSettings.PrinterName, IntPtr.Zero, pDevMode, fMode);
            if (sizeNeeded <= 0)
            {
                GlobalUnlock(hDevMode);
                GlobalFree(hDevMode);
                return result;
            }
            IntPtr _hDevMode = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeNeeded);
            fMode = DM_OUT_BUFFER;
            int returnValue = DocumentProperties(pHandle, IntPtr.Zero, printerSettings.PrinterName, _hDevMode, pDevMode, fMode);

            const int dmOutput = 1;

            // Only a dmOutput return copies the settings back and reports OK. Any other result
            // leaves printerSettings unchanged and reports Cancel.
            if (returnValue == dmOutput)
            {
                result = DialogResult.OK;
                printerSettings.SetHdevmode(_hDevMode);
                printerSettings.DefaultPageSettings.SetHdevmode(_hDevMode);
            }


            GlobalUnlock(hDevMode);
            GlobalFree(hDevMode);

            // SetHdevmode has already taken the values it needs, so the buffer is released on both
            // paths.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(_hDevMode);

            return result;
        }

        static PrinterSettings.PaperSizeCollection GetPaperSizesPrv(string printerName = null)
        => GetPrinterCollection(printDocument => printDocument.PrinterSettings.PaperSizes,
            () => new PrinterSettings.PaperSizeCollection(new PaperSize[] { }), printerName);
    }
}
