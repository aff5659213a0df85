namespace PDF
{
    // Summary:
    //     Specifies how text is aligned.
    public enum TextAling
    {
        // Summary:
        //     The text is aligned to the left.
        Left = 0,
        // Summary:
        //     The text is centered.
        Centered = 1,
        // Summary:
        //     The text is aligned to the right.
        Right = 2,
        // Summary:
        //     The text is justified (alignment to both left and right margins)
        Justified = 3,
    }
}
