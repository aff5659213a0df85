/*
 * Each call returns a new WindowsMessageLoop, so nothing is cached or shared between loops.
 */
namespace QuareFen.Windows
{
  public class WindowsMessageLoopFactory : IWindowsMessageLoopFactory
  {
    public IWindowsMessageLoop CreateWindowsMessageLoop()
    {
      return new WindowsMessageLoop();
    }
    public IWindowsMessageLoop CreateWindowsMessageLoop(IWindowsMessageLoop.WndProc wndProc)
    {
      // The object initializer sets the callback after the parameterless constructor runs.
      return new WindowsMessageLoop { UserProvidedWndProc = wndProc };
    }

  }
}
