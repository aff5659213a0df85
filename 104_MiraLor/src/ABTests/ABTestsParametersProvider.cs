namespace MiraLor.ABTests
{
    using System.Threading.Tasks;

    /// <summary>
    /// The install's A/B test parameters, its country code and its permile: each is read from the install data
    /// registries, or fetched or made and stored there, before the tag manager downloads the configurations that
    /// depend on them.
    /// </summary>
    public class ABTestsParametersProvider
    {
        private readonly ICountryCodeProvider countryCodeProvider;
        private readonly PermileProvider permileProvider;

        public ABTestsParametersProvider(ICountryCodeProvider countryCodeProvider, PermileProvider permileProvider)
        {
            this.countryCodeProvider = countryCodeProvider;
            this.permileProvider = permileProvider;
        }

        public async Task Provide()
        {
            await countryCodeProvider.Provide();
            await permileProvider.ProvideAsync();
        }
    }
}
