using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace OfficeSuite.Tests.Helpers
{
    /// <summary>
    /// Debian's dovecot on 127.0.0.1: IMAP, POP3 and SMTP submission on free ports, without TLS (or with STARTTLS on a
    /// self-signed certificate, which no client trusts), in a
    /// folder of its own, a maildir for each user (its Drafts and Sent, where a client makes them, marked as such). Stopped, and its folder removed, on Dispose.
    /// </summary>
    public sealed class DovecotServer : IDisposable
    {
        private readonly Process process;
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dovecot-" + Guid.NewGuid().ToString("N"));
        private readonly string config;

        /// <param name="submissionRelayPort">where the submission service hands on what it is given (an SMTP server on 127.0.0.1)</param>
        /// <param name="namespacePrefix">the personal namespace's prefix (e.g. "INBOX.", the folders then under INBOX, "." apart)</param>
        public DovecotServer(int submissionRelayPort = 25, bool selfSignedTls = false, string namespacePrefix = "")
        {
            var probes = Enumerable.Range(0, 3).Select(_ => new TcpListener(IPAddress.Loopback, 0)).ToList();
            probes.ForEach(p => p.Start());
            (ImapPort, Pop3Port, SubmissionPort) = (Port(probes[0]), Port(probes[1]), Port(probes[2]));
            probes.ForEach(p => p.Stop());

            Directory.CreateDirectory(folder);
            config = Path.Combine(folder, "dovecot.conf");
            string ssl = "ssl = no";
            if (selfSignedTls)
            {
                Process.Start(new ProcessStartInfo("openssl", $"req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=localhost -keyout \"{folder}/key.pem\" -out \"{folder}/cert.pem\"") { UseShellExecute = false, RedirectStandardError = true }).WaitForExit();
                ssl = $"ssl = yes\nssl_cert = <{folder}/cert.pem\nssl_key = <{folder}/key.pem";
            }
            File.WriteAllText(config, $@"base_dir = {folder}/run
state_dir = {folder}/state
log_path = {folder}/log
protocols = imap pop3 submission
listen = 127.0.0.1
{ssl}
disable_plaintext_auth = no
first_valid_uid = 1
mail_location = maildir:~/Maildir
passdb {{
  driver = static
  args = password=secret
}}
userdb {{
  driver = static
  args = uid=dovecot gid=dovecot home={folder}/home/%u
}}
submission_relay_host = 127.0.0.1
submission_relay_port = {submissionRelayPort}
service imap-login {{
  inet_listener imap {{
    port = {ImapPort}
  }}
  inet_listener imaps {{
    port = 0
  }}
}}
service pop3-login {{
  inet_listener pop3 {{
    port = {Pop3Port}
  }}
  inet_listener pop3s {{
    port = 0
  }}
}}
service submission-login {{
  inet_listener submission {{
    port = {SubmissionPort}
  }}
}}
namespace inbox {{
  inbox = yes
  prefix = {namespacePrefix}
  separator = .
  mailbox Drafts {{
    special_use = \Drafts
  }}
  mailbox Sent {{
    special_use = \Sent
  }}
}}
");
            // The mailboxes live in the users' homes, which dovecot makes as its own user.
            Directory.CreateDirectory(Path.Combine(folder, "home"));
            Process.Start(new ProcessStartInfo("chmod", $"777 \"{Path.Combine(folder, "home")}\"") { UseShellExecute = false }).WaitForExit();
            process = Process.Start(new ProcessStartInfo("dovecot", $"-F -c \"{config}\"") { UseShellExecute = false });

            foreach (int port in new[] { ImapPort, Pop3Port, SubmissionPort })
            {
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
            }
        }

        public int ImapPort { get; }

        public int Pop3Port { get; }

        public int SubmissionPort { get; }

        public void Dispose()
        {
            Process.Start(new ProcessStartInfo("dovecot", $"-c \"{config}\" stop") { UseShellExecute = false }).WaitForExit();
            if (!process.WaitForExit(5000))
            {
                process.Kill();
            }

            Directory.Delete(folder, true);
        }

        private static int Port(TcpListener listener) => ((IPEndPoint)listener.LocalEndpoint).Port;
    }
}
