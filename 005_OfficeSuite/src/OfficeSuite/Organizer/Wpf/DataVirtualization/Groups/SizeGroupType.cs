/*
 * Size buckets whose values rise from Tiny at 1 to Enormous at 7.
 */
namespace OfficeSuite.Organizer.Wpf.DataVirtualization.Groups;

public enum SizeGroupType
{
    None,
    Tiny,
    Small,
    Medium,
    Large,
    VeryLarge,
    Huge,
    Enormous
}
