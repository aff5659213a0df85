/*
 * Internal badge size choice with explicit values: Small 0, Medium 1 and Large 2.
 */
namespace MiraLor.Utils.ValueConverters;

internal enum BadgeSize
{
    Small = 0,
    Medium = 1,
    Large = 2
}
