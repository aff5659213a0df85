namespace DocumentLibrary
{
    /// <summary>
    /// The engine's display units of a value axis of the newer chart kinds (the chartEx forms of BuiltInUnit): its
    /// callers cast it from and to the index of the unit in the axis format's list, and name no member.
    /// </summary>
    public enum AxisUnit
    {
    }
}
