/*
 * Exposes a read-only Referrer string for analytics code to read.
 */
namespace MiraLor.Utils.Analytics
{
    public interface IReferrerProvider
    {
        string Referrer { get; }
    }
}
