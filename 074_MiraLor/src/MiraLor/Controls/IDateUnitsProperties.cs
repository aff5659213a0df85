/*
 * Extends unit settings with major, minor and base TimeUnit values.
 */
namespace MiraLor.Controls
{
    using DocumentLibrary;

    public interface IDateUnitsProperties : IUnitsProperties
    {
        TimeUnit MajorTimeUnit { get; set; }

        TimeUnit MinorTimeUnit { get; set; }

        TimeUnit BaseTimeUnit { get; set; }
    }
}
