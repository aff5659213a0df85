/*
 * A single parameterless Loaded callback, distinct from ILoadable's Load method.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
	public interface ILoadNotificatable
	{
		void Loaded();
	}
}
