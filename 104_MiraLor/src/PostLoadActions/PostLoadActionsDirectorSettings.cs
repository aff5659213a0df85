namespace MiraLor.PostLoadActions
{
    /// <summary>
    /// The post-load actions directors' settings as the program's registration gives them.
    /// </summary>
    public sealed class PostLoadActionsDirectorSettings : IPostLoadActionsDirectorSettings
    {
        public PostLoadActionsDirectorSettings(bool subscribeForPromotions)
        {
            SubscribeForPromotions = subscribeForPromotions;
        }

        public bool SubscribeForPromotions { get; }
    }
}
