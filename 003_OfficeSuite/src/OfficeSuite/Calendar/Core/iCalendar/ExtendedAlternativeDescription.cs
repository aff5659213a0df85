namespace OfficeSuite.Calendar.Core.iCalendar
{
    /// <summary>
    /// The value of an alternative (HTML) description property (X-ALT-DESC, X-ALT-COMMENT): the text as given,
    /// written as it is when the event is serialized.
    /// </summary>
    internal class ExtendedAlternativeDescription
    {
        public ExtendedAlternativeDescription(string value)
        {
            Html = value;
        }

        public string Html { get; }

        public static implicit operator ExtendedAlternativeDescription(string value) => new ExtendedAlternativeDescription(value);

        public override string ToString() => Html;
    }
}
