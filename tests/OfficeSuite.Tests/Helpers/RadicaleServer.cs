using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace OfficeSuite.Tests.Helpers
{
    /// <summary>
    /// Debian's radicale CalDAV/CardDAV server on 127.0.0.1, on a free port and a storage folder of
    /// its own; any user name and password are let in. Stopped, and its folder removed, on Dispose.
    /// Clients reach it through a relay that keeps their connection open: radicale answers in HTTP/1.0 and closes each
    /// connection, and Mono's HTTP client sends its next request on a pooled connection that radicale may have closed
    /// already (the request is lost and read as an empty answer); the relay sends each request on a new connection of
    /// its own and hands the answer back with its length.
    /// </summary>
    public sealed class RadicaleServer : IDisposable
    {
        private readonly Process process;
        private readonly TcpListener relay = new TcpListener(IPAddress.Loopback, 0);
        private readonly string folder = Path.Combine(Path.GetTempPath(), "radicale-" + Guid.NewGuid().ToString("N"));

        public RadicaleServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            relay.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)relay.LocalEndpoint).Port}/";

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
                        break;
                    }
                }
                catch (SocketException) when (attempt < 100 && !process.HasExited)
                {
                    Thread.Sleep(100);
                }
            }

            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var client = relay.AcceptTcpClient();
                        new Thread(() => Relay(client, port)) { IsBackground = true }.Start();
                    }
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    // Stopped on Dispose.
                }
            }) { IsBackground = true }.Start();
        }

        private static void Relay(TcpClient client, int port)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    byte[] request;
                    while ((request = ReadRequest(stream)) != null)
                    {
                        var answer = new MemoryStream();
                        using (var server = new TcpClient("127.0.0.1", port))
                        {
                            server.GetStream().Write(request, 0, request.Length);
                            server.GetStream().CopyTo(answer);
                        }

                        var text = Encoding.ASCII.GetString(answer.ToArray());
                        int end = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                        if (end >= 0 && text.Substring(0, end).IndexOf("\r\nContent-Length:", StringComparison.OrdinalIgnoreCase) < 0)
                        {
                            var head = Encoding.ASCII.GetBytes(text.Substring(0, end) + $"\r\nContent-Length: {answer.Length - end - 4}");
                            stream.Write(head, 0, head.Length);
                            stream.Write(answer.ToArray(), end, (int)answer.Length - end);
                        }
                        else
                        {
                            answer.WriteTo(stream);
                        }
                    }
                }
                catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
                {
                    // The client or the server went away.
                }
            }
        }

        /// <summary>
        /// One request as the client sent it (its head and the body that its Content-Length gives), or null at the end.
        /// </summary>
        private static byte[] ReadRequest(Stream stream)
        {
            var request = new MemoryStream();
            while (request.Length < 4 || Encoding.ASCII.GetString(request.ToArray(), (int)request.Length - 4, 4) != "\r\n\r\n")
            {
                int b = stream.ReadByte();
                if (b < 0) return null;
                request.WriteByte((byte)b);
            }

            var length = System.Text.RegularExpressions.Regex.Match(Encoding.ASCII.GetString(request.ToArray()), @"\r\nContent-Length:\s*(\d+)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            var body = new byte[length.Success ? int.Parse(length.Groups[1].Value) : 0];
            for (int read = 0, n; read < body.Length; read += n)
            {
                if ((n = stream.Read(body, read, body.Length - read)) == 0) return null;
            }

            request.Write(body, 0, body.Length);
            return request.ToArray();
        }

        public string Url { get; }

        public void Dispose()
        {
            relay.Stop();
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
