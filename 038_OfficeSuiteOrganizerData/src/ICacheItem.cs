/*
 * An item that can be cloned and can be given a reference object by its cache.
 */
namespace OfficeSuite.Organizer.Data;

public interface ICacheItem
{
	void SetCacheRef(object obj);

	object Clone();
}
