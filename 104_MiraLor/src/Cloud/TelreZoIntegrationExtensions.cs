namespace MiraLor.Cloud
{
    using System.Threading.Tasks;

    /// <summary>
    /// Synchronous forms of the TelreZo client's queries, for callers that choose a view at once.
    /// </summary>
    public static class TelreZoIntegrationExtensions
    {
        /// <summary>
        /// The client's signed-in profile; false when the client does not answer with one.
        /// </summary>
        public static bool TryGetTelreZoProfile(this ITelreZoIntegration telreZoIntegration, out ProfileResponce profile)
        {
            Result<ProfileResponce> result = Task.Run(() => telreZoIntegration.TryGetTelreZoProfile()).GetAwaiter().GetResult();
            profile = result.IsSuccess ? result.Response : null;
            return result.IsSuccess;
        }
    }
}
