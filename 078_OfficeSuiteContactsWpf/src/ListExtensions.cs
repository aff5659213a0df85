/*
 * Compares two lists position by position, treating a Count mismatch as different and stopping at
 * the first pair the comparer flags.
 */
namespace OfficeSuite.Contacts.Wpf;

public static class ListExtensions
{
    public static bool IsDifferentFrom<TItem>(
                           this IReadOnlyList<TItem> left,
                           IReadOnlyList<TItem> right,
                           Func<TItem, TItem, bool> comparer)
    {
        var areDifferent = false;

        if (left.Count != right.Count)
        {
            areDifferent = true;
        }
        else
        {
            for (int i = 0; i < left.Count; i++)
            {
                // A true result from the comparer means the pair differs; two empty lists skip the
                // loop and return false.
                areDifferent = comparer(left[i], right[i]);
                if (areDifferent)
                {
                    break;
                }
            }
        }

        return areDifferent;
    }
}
