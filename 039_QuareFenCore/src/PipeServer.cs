/*
 * Runs a background thread that repeatedly opens an inbound named pipe, waits for one client,
 * reads at most 16 bytes and raises QuitCommandReceived when they decode as UTF-8 to the quit
 * text. Start clears the stop flag and launches the thread. Stop sets that flag and then connects
 * briefly as a client, so the blocked WaitForConnection returns and the loop can see the flag. The
 * flag is shared between the caller of Stop and the pipe thread, and each connection gets its own
 * server stream, which is closed after one read.
 */
using QuareFen.Logging;
using System;
using System.IO.Pipes;
using System.Text;
using System.Threading;

namespace QuareFen.Core
{
    internal class PipeServer
    {
        private const string TAG = "PipeServer";

        private readonly string pipeName;
        private Thread serverThread;
        private NamedPipeServerStream pipeServerStream;

        /// <summary>
        /// Flag used when the pipe has to be stopped
        /// </summary>
        private bool stopServer;

        /// <summary>
        /// The message string on the pipe that determines we want to stop
        /// </summary>
        private const string QuitCommand = "Quit!";

        /// <summary>
        /// Called when a quit command is received through the pipe
        /// </summary>
        public event ReceivedQuitCommandDelegate QuitCommandReceived;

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

            stopServer = true;

            // send a fake connection to the pipe to unlock the WaitForConnection
            try
            {
                var pipeClientStream = new NamedPipeClientStream(".", pipeName, PipeDirection.Out);
                // Waits at most 100 ms; if the pipe thread has already left its loop, no server is
                // listening, so this times out and the exception is only logged.
                pipeClientStream.Connect(100);
                pipeClientStream.Close();
            }
            catch (Exception ex)
            {
                Log.WriteRelease(TAG, "ERROR: {0}", ex.ToString());
            }
        }

        private void PipeProc()
        {
            while (!stopServer)
            {
                try
                {
                    // A fresh server stream on every pass, closed in the finally below, so only
                    // one client is served per pass.
                    pipeServerStream = new NamedPipeServerStream(pipeName, PipeDirection.In);
                    Log.WriteRelease(TAG, "Pipe server created.");

                    try
                    {
                        Log.WriteDebug(TAG, "Waiting for clients on pipe");

                        // wait for a client to connect to the pipe
                        pipeServerStream.WaitForConnection();

                        // A wake-up connection from Stop arrives with the flag already set, so
                        // nothing is read and the loop ends.
                        if (!stopServer)
                        {
                            Log.WriteRelease(TAG, "Client connected on pipe.");

                            // 16 bytes is enough to read the quit command
                            byte[] buffer = new byte[16];
                            // A single Read call, so a message longer than 16 bytes or split
                            // across writes never matches; "Quit!" arrives as 5 UTF-8 bytes,
                            // giving lBytes 5.
                            int lBytes = pipeServerStream.Read(buffer, 0, 16);

                            if (lBytes > 0)
                            {
                                string receivedMessage = Encoding.UTF8.GetString(buffer, 0, lBytes);
                                // Exact, case-sensitive match, so "quit!" or "Quit!" followed by a
                                // newline is ignored and the loop waits for the next client.
                                if (receivedMessage.Equals(QuitCommand))
                                {
                                    // quit request
                                    stopServer = true;
                                    // The handler runs on the pipe thread; the flag is set first,
                                    // so the loop ends after this pass.
                                    QuitCommandReceived?.Invoke();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.WriteRelease(TAG, "ERROR: {0}", ex.ToString());
                    }
                    finally
                    {
                        pipeServerStream.Close();
                        pipeServerStream = null;
                    }
                }
                catch (Exception ex)
                {
                    // Reached when the server stream cannot be created, for example when the pipe
                    // name is unusable; the thread stops and handlers are told to quit.
                    Log.WriteRelease(TAG, "Stopping updater for now. ERROR: {0}", ex.ToString());

                    stopServer = true;
                    QuitCommandReceived?.Invoke();
                }
            }

            Log.WriteDebug(TAG, "Pipe thread stopped.");
        }
    }
}
