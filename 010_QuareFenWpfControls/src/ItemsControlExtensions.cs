/*
 * Yields one entry per item, as the item itself when it is already a T, otherwise as its generated
 * container cast to T.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace QuareFen.Wpf.Controls
{
    public static class ItemsControlExtensions
    {
        internal static IEnumerable<T> GetContainers<T>(this ItemsControl target)
            where T : class
        {
            for (int i = 0; i < target.Items.Count; i++)
            {
                // Gives null where the item is not a T and no container exists yet, so indexes
                // still line up with Items.
                var item = target.Items[i] as T ??
                    target.ItemContainerGenerator.ContainerFromIndex(i) as T;

                yield return item;
            }
        }
    }
}
