namespace DocumentLibrary
{
    /// <summary>
    /// The engine's built-in display units of a value axis (hundreds, thousands, …): its callers cast it from and to
    /// the index of the unit in the axis format's list, and name no member.
    /// </summary>
    public enum BuiltInUnit
    {
    }
}
