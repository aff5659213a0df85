/*
 * Runs a per-user indexing worker process that serves HTML-to-text requests over an RPC server. It
 * first adds flags to the Windows error mode so that crashes and critical errors do not raise
 * dialogs. Only when exactly one argument, a user id, is given does it start an
 * IndexingServiceServer whose factory builds IndexingServiceImpl instances, register itself as a
 * MailIndexer process, and listen for a cross-process event tied to the user's pipe name. The main
 * thread then blocks until that event fires; with any other argument count the process exits at
 * once.
 */
using QuareFen.Ipc;
using QuareFen.Windows;
using QuareFen.Windows.Diagnostics;
using QuareFen.Windows.Threading;
using OfficeSuite.Framework;
using OfficeSuite.Organizer;
using OfficeSuite.Organizer.Rpc.Indexing;
using System;
using System.Runtime.InteropServices;
using System.Threading;


namespace OfficeSuite.Mail.Indexer
{
    class Program
    {

        [Flags]
        internal enum ErrorModes : uint
        {
            SYSTEM_DEFAULT = 0x0,
            SEM_FAILCRITICALERRORS = 0x0001,
            SEM_NOALIGNMENTFAULTEXCEPT = 0x0004,
            SEM_NOGPFAULTERRORBOX = 0x0002,
            SEM_NOOPENFILEERRORBOX = 0x8000,
        }

        internal static class NativeMethods
        {
            [DllImport("kernel32.dll")]
            internal static extern ErrorModes SetErrorMode(ErrorModes mode);
        }
        static void Main(string[] args)
        {
            try
            {
                // SetErrorMode sets the new mode and returns the old one, so calling it with zero
                // is how the current mode is read. The second call ORs the old flags back in, so
                // earlier settings are kept rather than replaced.
                ErrorModes previousErrorModes = NativeMethods.SetErrorMode(ErrorModes.SYSTEM_DEFAULT);
                NativeMethods.SetErrorMode(previousErrorModes | ErrorModes.SEM_NOGPFAULTERRORBOX | ErrorModes.SEM_FAILCRITICALERRORS | ErrorModes.SEM_NOOPENFILEERRORBOX);
            }
            catch (EntryPointNotFoundException)
            {
                // A system without Windows' error dialogs has no error mode to set.
            }

            using (var processExitEvent = new ManualResetEvent(false))
            {
                if (args.Length == 1)
                {
                    var server = new IndexingServiceServer(() =>
                    {
                        return new IndexingServiceImpl();
                    }, new NullLogger(), new UserPipeNameProvider());
                    string userId = args[0];
                    string userPipeName = new UserPipeNameProvider().GetUserPipeName(userId);
                    using (var processRegistry = new ProcessRegistryFactory().CreateProcessRegistry(ProcessIdentificationFactory.CreateProcessIdentification(ProcessType.MailIndexer)))
                    using (var exitEvent = new CrossProcessEventHandler(userPipeName, processRegistry))
                    {
                        // The cross-process signal only sets the local event, which releases the
                        // WaitOne below.
                        exitEvent.Signaled += (_, _) => processExitEvent.Set();
                        // RunAsync is not awaited; the blocking wait below is what keeps the
                        // process alive while the server runs.
                        server.RunAsync();

                        // Once released, the using blocks dispose the event handler and then the
                        // process registry before Main returns.
                        processExitEvent.WaitOne();
                    }
                }
            }
        }
    }
}
