namespace MiraLor
{
    public class QuareFenWebUrls : QuareFen.Core.Contracts.Interfaces.IQuareFenWebUrls
    {
        /// <summary>
        /// The vendor's web site, the address that the suite's privacy-policy and blog links also start with.
        /// </summary>
        public string WebPagesUrl => "https://www.vendor.example";
    }
}
