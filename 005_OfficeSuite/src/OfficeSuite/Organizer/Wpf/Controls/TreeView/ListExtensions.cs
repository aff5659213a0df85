using System.Collections.Generic;

namespace OfficeSuite.Organizer.Wpf.Controls.TreeView
{
    public static class ListExtensions
    {
        /// <summary>
        /// Inserts the item before the first entry that the comparer orders after it, so a list
        /// kept sorted by the same comparer stays sorted; equal entries keep their order.
        /// </summary>
        public static void InsertSorted<T>(this IList<T> list, T item, IComparer<T> comparer)
        {
            int index = 0;
            while (index < list.Count && comparer.Compare(list[index], item) <= 0)
                index++;
            list.Insert(index, item);
        }

        public static void InsertSorted<T>(this IList<T> list, T item) where T : System.IComparable<T> =>
            list.InsertSorted(item, Comparer<T>.Default);
    }
}
