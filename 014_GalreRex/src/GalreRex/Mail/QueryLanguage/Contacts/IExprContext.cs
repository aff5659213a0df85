
/*
 * Describes one comparison as a field, an operator and a value, with a flag to skip the field,
 * text rendering and value-map recording.
 */
namespace OfficeSuite.Mail.QueryLanguage.Contacts
{
    internal interface IExprContext
    {
        string? Field { get; set; }
        string? Operator { get; set; }
        object? Value { get; set; }
        bool IgnoreField { get; set; }

        string ToText();
        void AddToValueMap(string field, object value);
    }
}
