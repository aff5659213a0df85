using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace OfficeSuite.Tests.Helpers
{
    /// <summary>
    /// An SMTP server on 127.0.0.1 that takes every message and keeps its text: what dovecot's submission relays to.
    /// </summary>
    public sealed class SmtpSink : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly List<string> messages = new List<string>();
        private readonly Thread thread;

        public SmtpSink()
        {
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>
        /// Waits up to <paramref name="timeout"/> for a message and gives its text, or null.
        /// </summary>
        public string WaitForMessage(TimeSpan timeout)
        {
            lock (messages)
            {
                if (messages.Count == 0)
                {
                    Monitor.Wait(messages, timeout);
                }

                return messages.Count > 0 ? messages[0] : null;
            }
        }

        public void Dispose() => listener.Stop();

        private void Serve()
        {
            try
            {
                while (true)
                {
                    using var client = listener.AcceptTcpClient();
                    using var stream = client.GetStream();
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                    writer.WriteLine("220 sink ESMTP");
                    for (string line; (line = reader.ReadLine()) != null;)
                    {
                        var command = line.Split(' ')[0].ToUpperInvariant();
                        if (command == "DATA")
                        {
                            writer.WriteLine("354 go on");
                            var text = new StringBuilder();
                            for (string data; (data = reader.ReadLine()) != "." && data != null;)
                            {
                                text.AppendLine(data.StartsWith("..") ? data.Substring(1) : data);
                            }

                            lock (messages)
                            {
                                messages.Add(text.ToString());
                                Monitor.PulseAll(messages);
                            }

                            writer.WriteLine("250 taken");
                        }
                        else if (command == "QUIT")
                        {
                            writer.WriteLine("221 bye");
                            break;
                        }
                        else
                        {
                            writer.WriteLine(command == "EHLO" ? "250 sink" : "250 ok");
                        }
                    }
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is IOException)
            {
            }
        }
    }
}
