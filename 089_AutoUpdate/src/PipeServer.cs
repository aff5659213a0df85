using System;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using QuareFen.Logging;

/*
 * This is a named pipe server that waits on a command for stopping the AutoUpdate. It also stops the updater
 * when any exception is thrown - so that the updater can't do anything harmful if the main process can't
 * manage the pipe anymore.
 * 
 * https://docs.microsoft.com/en-us/dotnet/api/system.io.pipes.pipestream?view=netcore-3.1
 * https://docs.microsoft.com/en-us/dotnet/standard/io/how-to-use-named-pipes-for-network-interprocess-communication
 */

namespace AutoUpdate
{
    public delegate void ReceivedQuitCommandDelegate();

    /// <summary>
    /// Listens on a named pipe for a quit command and raises QuitCommandReceived when it arrives or
    /// when the pipe cannot be created, so the updater never keeps running without a working
    /// channel.
    /// </summary>
    public class PipeServer
    {
        private const string TAG = "PipeServer";
        private const string QuitCommand = "Quit!";

        public event ReceivedQuitCommandDelegate QuitCommandReceived;

        private readonly string pipeName;
        private Thread serverThread;
        private NamedPipeServerStream pipeServerStream;
        /// <summary>
        /// Written by Stop and read by the server thread without locking or volatile.
        /// </summary>
        private bool stopServer;

        public PipeServer(string pipeName)
        {
            this.pipeName = pipeName;
        }

        public void Start()
        {
            Log.WriteDebug(TAG, "Starting pipe");

            stopServer = false;
            serverThread = new Thread(PipeProc);
            serverThread.Start();
        }

        public void Stop()
        {
            Log.WriteDebug(TAG, "Stopping pipe");

            // Set before the wake-up connection so the server thread sees it once
            // WaitForConnection returns and skips reading.
            stopServer = true;

            // just open a connection to the pipe, without waiting for server to reply (to force the server thread to wake up)
            try
            {
                // Only this connect unblocks WaitForConnection; if it fails within the timeout,
                // the server thread stays blocked and the error is just logged.
                var pipeClientStream = new NamedPipeClientStream(".", pipeName, PipeDirection.Out);
                pipeClientStream.Connect(100); // 100 millis should be enough
                pipeClientStream.Close();
            }
            catch (Exception e)
            {
                Log.WriteRelease(TAG, "ERROR: {0}", e);
            }
        }

        private void PipeProc()
        {
            while (!stopServer)
            {
                try
                {
                    // One instance per pass; each loop creates a fresh stream after the previous
                    // client is closed.
                    pipeServerStream = new NamedPipeServerStream(pipeName, PipeDirection.In);

                    Log.WriteRelease(TAG, "Pipe server created.");

                    try
                    {
                        Log.WriteDebug(TAG, "Waiting for clients on pipe");

                        pipeServerStream.WaitForConnection();

                        // A connection made by Stop carries no command, so it is ignored here.
                        if (stopServer == false)
                        {
                            Log.WriteRelease(TAG, "Client connected on pipe.");

                            // read the command from client
                            byte[] buffer = new byte[16];
                            // A single read of up to 16 bytes; the whole message must equal
                            // QuitCommand exactly, so split or padded messages are ignored.
                            int read = pipeServerStream.Read(buffer, 0, 16);
                            if ((read > 0) && Encoding.UTF8.GetString(buffer, 0, read).Equals(QuitCommand))
                            {
                                stopServer = true;
                                // notify it to everybody who cares, so that the process terminates gracefully
                                QuitCommandReceived?.Invoke();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors after creation only end this connection; the loop then creates a
                        // new pipe.
                        Log.WriteRelease(TAG, "ERROR: {0}", e);
                    }
                    finally
                    {
                        pipeServerStream.Close();
                        pipeServerStream = null;
                    }
                }
                catch (Exception e)
                {
                    // it stops the updater when any exception is thrown - so that the updater can't do anything
                    // harmful if the main process can't manage the pipe anymore.
                    Log.WriteRelease(TAG, "Stopping updater for now. ERROR: {0}", e);
                    // Failing to create the pipe ends the loop and quits the updater, unlike
                    // errors on a connected client.
                    stopServer = true;
                    QuitCommandReceived?.Invoke();
                }
            }

            Log.WriteDebug(TAG, "Pipe thread stopped.");
        }
    }
}
