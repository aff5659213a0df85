namespace MiraLor.Partners.EvdeRel
{
    /// <summary>
    /// Provides the SmartPass URL used by the EvdeRel partner.
    /// </summary>
    public interface ISmartPassUrl
    {
        string Url { get; }
    }
}
