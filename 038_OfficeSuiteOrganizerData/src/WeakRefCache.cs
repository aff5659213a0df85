/*
 * Maps 64-bit ids to objects of reference type T by passing every call straight to a
 * WeakDictionary, adding no locking or checks of its own.
 */
using System.Runtime.CompilerServices;
using QuareFen;

namespace OfficeSuite.Organizer.Data
{
	public sealed class WeakRefCache<T> where T : class
	{
		private WeakDictionary<ulong, T> weakDictionary = new WeakDictionary<ulong, T>();

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void Add(ulong id, T item)
		{
			weakDictionary.Add(id, item);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void Remove(ulong id)
		{
			weakDictionary.Remove(id);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public bool TryGet(ulong id, out T item)
		{
			return weakDictionary.TryGetValue(id, out item);
		}
	}
}
