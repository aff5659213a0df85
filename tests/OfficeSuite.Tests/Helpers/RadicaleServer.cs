using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace OfficeSuite.Tests.Helpers
{
    /// <summary>
    /// Debian's radicale CalDAV/CardDAV server on 127.0.0.1, on a free port and a storage folder of
    /// its own; any user name and password are let in. Stopped, and its folder removed, on Dispose.
    /// </summary>
    public sealed class RadicaleServer : IDisposable
    {
        private readonly Process process;
        private readonly string folder = Path.Combine(Path.GetTempPath(), "radicale-" + Guid.NewGuid().ToString("N"));

        public RadicaleServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";

            process = Process.Start(new ProcessStartInfo("radicale",
                $"--config \"\" --logging-level error --server-hosts 127.0.0.1:{port} --storage-filesystem-folder \"{folder}\" --auth-type none")
            {
                UseShellExecute = false,
            });

            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    using (var client = new TcpClient("127.0.0.1", port))
                    {
                        // A connect to a free port can meet itself (its own end on that port): that is no server yet.
                        if (((IPEndPoint)client.Client.LocalEndPoint).Port == port) throw new SocketException((int)SocketError.ConnectionRefused);
                        return;
                    }
                }
                catch (SocketException) when (attempt < 100 && !process.HasExited)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public string Url { get; }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill();
            }

            process.WaitForExit();
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
