// The account service stand-in as a program (see BrivoViaServer.cs): started with its settings file, by default
// BrivoViaServer.json beside it, it serves until it is stopped.
using System;
using System.IO;
using System.Threading;

namespace BrivoViaServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string path = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BrivoViaServer.json");
            Settings settings = Settings.Load(path);
            using (var server = new AccountServiceStandIn(settings))
            {
                Console.WriteLine($"Listening on {server.Url} for {settings.Email}, the drive in {settings.Folder}");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
