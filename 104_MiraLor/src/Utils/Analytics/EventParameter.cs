namespace GA4Analytics.Enums
{
    /// <summary>
    /// Names of the parameters that an event hands to MSGA4Analytics: a member's name is the parameter's name.
    /// </summary>
    public enum EventParameter
    {
        label,
        value
    }
}
