/*
 * Starts the user interface with Run and shuts it down asynchronously.
 */
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.App.Core;

internal interface IUIApplication
{
	void Run();

	Task ShutdownAsync();
}
