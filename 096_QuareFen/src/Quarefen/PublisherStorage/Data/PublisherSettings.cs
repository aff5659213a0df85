namespace Quarefen.PublisherStorage.Data
{
    /// <summary>
    /// The settings that all of the publisher's programs share on this machine (Settings.json in
    /// the publisher's folder, see PublisherFilePaths).
    /// </summary>
    public class PublisherSettings
    {
        /// <summary>Set when a server error signed the user out; cleared by the next sign-in.</summary>
        public bool SignedOutBecauseOfServerError { get; set; }
    }
}
