using System;

namespace PowerPoint
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Bootstrapper bootstrapper = new Bootstrapper(args);
            bootstrapper.Run();
        }
    }
}
