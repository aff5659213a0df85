/*
 * Entry point: on an STA main thread, creates a Bootstrapper and runs it.
 */
using System;

namespace PDFViewerApp
{
  internal static class Program
  {
    [STAThread]
    private static void Main()
    {
      Bootstrapper bootstrapper = new Bootstrapper();
      bootstrapper.Run();
    }
  }
}
