namespace QuareFen.Translation
{
    /// <summary>
    /// A language that the cloud translation service offers: its code and its name in the language
    /// that the list was asked for.
    /// </summary>
    public class Language
    {
        public Language(string code, string name)
        {
            Code = code;
            Name = name;
        }

        public string Code { get; }

        public string Name { get; }
    }
}
