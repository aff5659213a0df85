/*
 * Abstracts creating message loops, with or without a caller-supplied window procedure.
 */
namespace QuareFen.Windows
{
  public interface IWindowsMessageLoopFactory
  {
    IWindowsMessageLoop CreateWindowsMessageLoop();
    IWindowsMessageLoop CreateWindowsMessageLoop(IWindowsMessageLoop.WndProc wndProc);
  }
}
