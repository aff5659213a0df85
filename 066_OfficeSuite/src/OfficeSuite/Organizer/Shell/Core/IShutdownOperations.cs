/*
 * Exposes one call that returns the combined shutdown work and ends registration.
 */
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Shell.Core
{
	public interface IShutdownOperations
	{
		Task GetShutdownTaskAndFinalize();
	}
}
