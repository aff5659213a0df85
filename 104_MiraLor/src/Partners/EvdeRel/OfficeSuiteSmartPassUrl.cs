namespace MiraLor.Partners.EvdeRel
{
    /// <summary>
    /// The partner's app page for the suite, fixed like the PDF editor's.
    /// </summary>
    public class OfficeSuiteSmartPassUrl : ISmartPassUrl
    {
        public string Url => "https://partner.example/app/";
    }
}
