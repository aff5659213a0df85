/*
 * Builds tooltip content for a given FrameworkElement asynchronously and returns it as an object.
 */
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Wpf.Core;

public interface IAsyncToolTipProvider
{
    Task<object> GetToolTipAsync(System.Windows.FrameworkElement frameworkElement);
}
