namespace MiraLor.OfficeSuiteUrl.PlansUrl
{
    /// <summary>
    /// The suite's plans page (the address that the tag manager's URL defaults give the suite's plans).
    /// </summary>
    public class OfficeSuitePlansUrlProvider : IPlansUrlProvider
    {
        public string PlansUrl => "https://www.suite.example/plans";
    }
}
