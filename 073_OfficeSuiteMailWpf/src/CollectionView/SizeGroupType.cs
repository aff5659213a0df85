/*
 * Size buckets from smallest to largest. None gets an empty header name.
 */
namespace OfficeSuite.Mail.Wpf.CollectionView
{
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
}
