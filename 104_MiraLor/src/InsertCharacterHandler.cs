namespace MiraLor
{
    // Parameters: the symbol to be inserted; the font list item being used currently.
    public delegate void InsertCharacterHandler(object sender, int symbol, FontListItemViewModel fontListItem);
}
