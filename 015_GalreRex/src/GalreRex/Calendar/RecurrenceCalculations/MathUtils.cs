/*
 * Greatest common factor by Euclid's remainder loop, and least common multiple from it, for signed
 * and unsigned 64-bit values.
 */
namespace OfficeSuite.Calendar.RecurrenceCalculations;

public static class MathUtils
{
    public static long GreatestCommonFactor(long a, long b)
    {
        while (b != 0)
        {
            var temp = b;
            b = a % b;
            a = temp;
        }
        return a;
    }

    public static ulong GreatestCommonFactor(ulong a, ulong b)
    {
        while (b != 0)
        {
            var temp = b;
            b = a % b;
            a = temp;
        }
        return a;
    }

    public static long LeastCommonMultiple(long a, long b)
    {
        // Dividing before multiplying keeps the intermediate smaller; e.g. 4 and 6 give gcd 2,
        // then 4 / 2 * 6 = 12.
        return (a / GreatestCommonFactor(a, b)) * b;
    }

    public static ulong LeastCommonMultiple(ulong a, ulong b)
    {
        return (a / GreatestCommonFactor(a, b)) * b;
    }
}
