namespace QuareFen.BrivoVia
{
    /// <summary>
    /// Reads the activation key stored for the running product.
    /// </summary>
    public interface IActivationKeyProvider
    {
        bool TryGetActivationKey(out string activationKey);
    }

    /// <summary>
    /// Stores the activation key of the running product once the service has accepted it.
    /// </summary>
    public interface IActivationKeyWriter
    {
        void WriteActivationKey(string activationKey);
    }
}
