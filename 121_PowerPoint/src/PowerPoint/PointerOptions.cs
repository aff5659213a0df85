namespace PowerPoint
{
    /// <summary>What the mouse does in the slide show: the arrow points and follows links, the pen draws freeforms.</summary>
    public enum PointerOptions
    {
        Arrow,
        Pen
    }
}
