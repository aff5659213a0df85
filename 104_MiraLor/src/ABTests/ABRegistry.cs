namespace MiraLor
{
    /// <summary>
    /// The A/B tests that the remote configuration switches on for this user. The remote
    /// configuration service has no client in any part, so no configuration is ever available here:
    /// ConfigAvailable is false and no test is enabled.
    /// </summary>
    public class ABRegistry
    {
        public static ABRegistry Instance { get; } = new ABRegistry();

        public bool ConfigAvailable => false;

        public bool IsAbTestEnabled(string testName) => false;
    }
}
