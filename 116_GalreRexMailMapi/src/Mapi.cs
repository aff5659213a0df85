/*
 * Implements entry points with Simple MAPI signatures, and only MAPISendMail and MAPISendMailW do
 * any work. The logon, logoff, address, delete, find, free and read functions return 0 without
 * touching their arguments. Each send function converts its ANSI or Unicode message structure into
 * a MapiMessageInfo and passes it to MapiSendMailInternal. That method either launches Mail.exe
 * with a size error, or writes the message as a temporary .eml file and launches Mail.exe on it. A
 * fresh logger is created per send call, and the static constructor hooks assembly resolution
 * before any member runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Diagnostics.CodeAnalysis;

namespace GalreRex.Mail.Mapi
{
    /// EXTERNAL REFERENCS: https://learn.microsoft.com/en-us/previous-versions/office/developer/office-2000/aa123814%28v=office.10%29
    public static class Mapi
    {
        public static int MAPILogon(
            IntPtr hwnd,
            string prf,
            string pw,
            int flg,
            int rsv,
            ref IntPtr sess
        )
        {
            return 0;
        }

        public static int MAPILogoff(
            IntPtr sess,
            IntPtr hwnd,
            int flg,
            int rsv
        )
        {
            return 0;
        }

        public static int MAPIAddress(
            IntPtr sess,
            IntPtr hwnd,
            string caption,
            int editfld,
            string labels,
            int recipcount,
            IntPtr ptrrecips,
            int flg,
            int rsv,
            ref int newrec,
            ref IntPtr ptrnew
        )
        {
            return 0;
        }

        public static int MAPIDeleteMail(
            IntPtr sess,
            IntPtr hwnd,
            string id,
            int flg,
            int rsv
        )
        {
            return 0;
        }

        public static int MAPIFindNext(
            IntPtr sess,
            IntPtr hwnd,
            string typ,
            string seed,
            int flg,
            int rsv,
            StringBuilder id
        )
        {
            return 0;
        }

        public static int MAPIFreeBuffer(IntPtr ptr)
        {
            return 0;
        }

        public static int MAPIReadMail(
            IntPtr sess,
            IntPtr hwnd,
            string id,
            int flg,
            int rsv,
            ref IntPtr ptrmsg
        )
        {
            return 0;
        }

        [SuppressMessage("Correctness", "SS002:Methods should not swallow exceptions", Justification = "Function should always return a success code else outlook will fall back to default functionality")]
        public static int MAPISendMail(IntPtr session, IntPtr uiParam, ref MapiMessage message, int flags, int reserved)
        {
            // Created before the try so the catch can log. LoggerFactory falls back to a
            // NullLogger when the log4net setup fails, so the calls below need no null check.
            var logger = CreateLogger();
            try
            {
                logger.Log("Mapi.MAPISendMail: starting...");
                // Conversion and sending failures, including a missing attachment file, land in
                // the catch below and are only logged; session, flags and reserved are never read.
                MapiSendMailInternal(MapiMessageInfoConverter.From(message));
                logger.Log("Mapi.MAPISendMail: completed");
            }
            catch (Exception e)
            {
                logger.LogException(e);
            }

            return 0;

        }
        
        [SuppressMessage("Correctness", "SS002:Methods should not swallow exceptions", Justification = "Function should always return a success code else outlook will fall back to default functionality")]
        public static int MAPISendMailW(IntPtr session, IntPtr uiParam, ref MapiMessageW message, int flags, int reserved)
        {
            var logger = CreateLogger();
            try
            {
                logger.Log("Mapi.MAPISendMailW: starting...");
                // The Unicode structure already carries strings marshaled by the runtime, so the
                // converter copies them instead of decoding pointers.
                MapiSendMailInternal(MapiMessageInfoConverter.From(message));
                logger.Log("Mapi.MAPISendMailW: completed");
            }
            catch (Exception e)
            {
                logger.LogException(e);
            }

            return 0;
        }

        /// <summary>
        /// First sums attachment sizes on disk; at or above the limit it launches Mail.exe with the
        /// size error switch and builds nothing. Otherwise it builds a MIME message, writes it to a
        /// uniquely named file in the temp folder and starts Mail.exe with that path, returning
        /// without waiting for the process.
        /// </summary>
        private static void MapiSendMailInternal(MapiMessageInfo mapiMessageInfo)
        {
            // check if the message size which > attachmentsSizeLimit
            // then show alert with message
            if (mapiMessageInfo.Files != null)
            {
                long totalSize = 0;
                foreach (var file in mapiMessageInfo.Files)
                {
                    FileInfo fi = new FileInfo(file.FilePath);
                    // FileInfo.Length throws when the path does not exist or names a directory,
                    // which aborts the whole send; the exception reaches the caller's catch.
                    totalSize += fi.Length;
                }

                // The test is inclusive: files of 12 MiB and 8 MiB total 20,971,520 bytes, equal
                // to the limit, so the message is rejected.
                if (totalSize >= attachmentsSizeLimit)
                {
                    var folderPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    Process.Start($"{folderPath}\\Mail.exe", " -mapierror size");
                    return;
                }
            }

            var message = MapiMimeEntityFactory.CreateMimeMessage(mapiMessageInfo);

            // A new GUID per call keeps repeated sends from sharing one file; the file is left for
            // Mail.exe to read and is not deleted here.
            var msgPath = $"{Path.GetTempPath()}\\mapi-{Guid.NewGuid()}.eml";
            using (var stream = File.Open(msgPath, FileMode.OpenOrCreate))
            {
                // Writing also reads each attachment stream opened by MapiMimeEntityFactory, so
                // the attachment files must still exist at this point.
                message.WriteTo(stream);
            }

            var folderPathCurr = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // The path is wrapped in quotes because the temp folder path may contain spaces.
            Process.Start($"{folderPathCurr}\\Mail.exe", $" -mapi \"{msgPath}\"");
        }

        private static OfficeSuite.Framework.ILogger CreateLogger()
        {
            return new LoggerFactory(Path.GetTempPath() + "\\MAPI.log").Create();
        }

        /// <summary>
        /// 20 × 1024 × 1024 = 20,971,520 bytes, compared against the summed on-disk size of all
        /// attachments.
        /// </summary>
        private const long attachmentsSizeLimit = 20 * 1024 * 1024;

        /// <summary>
        /// Runs once before the first use of any Mapi member, so the resolver is registered before
        /// the send path reaches other assemblies.
        /// </summary>
        static Mapi()
        {
            // For Assembly resolve errors.
            AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolve;
            // For unhandled errors.
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionEventHandlerCallback;
        }

        /// <summary>
        /// Loads GalreRex.*, MimeKit and System.* assemblies from this assembly's folder; returning
        /// null for other names leaves resolution to the runtime.
        /// </summary>
        private static System.Reflection.Assembly AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // AssemblyName drops the version, culture and public key token from the requested
            // display name, leaving only the simple name matched below.
            string dllName = new AssemblyName(args.Name).Name;
            Assembly result = null;

            if (dllName.StartsWith("GalreRex."))
            {
                // The path is built from this assembly's folder plus the simple name, so a request
                // for GalreRex.Foo loads GalreRex.Foo.dll from beside this assembly.
                result = Assembly.LoadFrom(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + dllName + ".dll");
            }
            else if (dllName == "MimeKit")
            {
                result = Assembly.LoadFrom(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + dllName + ".dll");
            }
            else if (dllName.StartsWith("System."))
            {
                result = Assembly.LoadFrom(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + dllName + ".dll");
            }

            return result;
        }

        private static void UnhandledExceptionEventHandlerCallback(object sender, UnhandledExceptionEventArgs e)
        {
        }
    }
}
