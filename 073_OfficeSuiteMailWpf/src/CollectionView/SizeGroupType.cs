namespace OfficeSuite.Mail.Wpf.CollectionView
{
    public enum SizeGroupType
    {
        /// <summary>
        /// None maps to an empty header text in SizeGroupToTextProvider.
        /// </summary>
        None,
        Tiny,
        Small,
        Medium,
        Large,
        VeryLarge,
        Huge,
        Enormous,
    }
}
