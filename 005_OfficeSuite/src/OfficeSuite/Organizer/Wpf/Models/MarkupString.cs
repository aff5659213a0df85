namespace OfficeSuite.Organizer.Wpf.Models
{
    /// <summary>
    /// A class to use in xaml with internal formatting characters
    /// </summary>
    public class MarkupString
    {
        /// <summary>
        /// The parameterless constructor lets XAML create the object and set Value as a property.
        /// </summary>
        public MarkupString() { }
        public MarkupString(string value)
        {
            Value = value;
        }
        public string? Value { get; set; }

        public override string ToString()
        {
            return Value!;
        }
    }
}
