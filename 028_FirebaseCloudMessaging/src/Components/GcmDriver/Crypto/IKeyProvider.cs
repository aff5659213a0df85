namespace Firebase.Cloud.Messaging.Components.GcmDriver.Crypto
{
    /// <summary>
    /// Reads the sender's public key (dh) and the salt from a data message's crypto-key and
    /// encryption entries.
    /// </summary>
    public interface IKeyProvider
    {
        (byte[] dh, byte[] auth) GetKeys(string cryptoKey, string salt);
    }
}
