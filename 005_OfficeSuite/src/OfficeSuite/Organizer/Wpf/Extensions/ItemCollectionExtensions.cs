/*
 * Clears the filter callback on the indexer that a proxy provider exposes for an ItemCollection's
 * view, and does nothing when no proxy or indexer is available.
 */
using System.Windows.Controls;

namespace OfficeSuite.Organizer.Wpf.Extensions;

internal static class ItemCollectionExtensions
{
    public static void RemoveFilterCallback(this ItemCollection itemCollection)
    {
	    var collectionViewProxy = new ItemCollectionCollectionViewProxyProvider(itemCollection)?.CollectionViewProxy;
	    
	    var indexedEnumerable = collectionViewProxy?.Indexer;
	    
	    if (indexedEnumerable is not null)
	    {
		    indexedEnumerable.FilterCallback = null;
	    }
    }
}
