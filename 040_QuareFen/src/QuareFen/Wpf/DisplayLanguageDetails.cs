namespace QuareFen.Wpf
{
    /// <summary>
    /// A UI language as the language lists show it: its display name and its culture code (empty
    /// for the Windows display language).
    /// </summary>
    public class DisplayLanguageDetails
    {
        public DisplayLanguageDetails(string name, string langCode)
        {
            Name = name;
            LangCode = langCode;
        }

        public string Name { get; }

        public string LangCode { get; }
    }
}
