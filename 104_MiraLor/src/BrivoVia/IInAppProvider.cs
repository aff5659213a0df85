namespace MiraLor.BrivoVia
{
    /// <summary>
    /// The store product that this program sells.
    /// </summary>
    public interface IInAppProvider
    {
        string Get();
    }
}
