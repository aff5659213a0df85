namespace MiraLor.AppMode
{
    /// <summary>
    /// The stored one-off and premium-expired state that the application mode starts from and writes back.
    /// </summary>
    public interface IApplicationModeSettings
    {
        bool IsOneOff { get; }

        string OneOffEdition { get; }

        bool IsPremiumExpired { get; set; }

        void UpdateOneOffSettings(bool isOneOff, string oneOffEdition);
    }
}
