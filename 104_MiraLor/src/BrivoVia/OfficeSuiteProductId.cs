namespace MiraLor.BrivoVia
{
    /// <summary>
    /// The suite's product id at the account service (the PDF editor registers its own).
    /// </summary>
    public class OfficeSuiteProductId : IProductId
    {
        public string Id => "OfficeSuite";
    }
}
