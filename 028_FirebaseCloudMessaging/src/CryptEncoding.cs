namespace Firebase.Cloud.Messaging
{
    /// <summary>
    /// The content encoding that a push subscriber asks its messages to be encrypted with.
    /// </summary>
    public enum CryptEncoding
    {
        Aesgcm
    }
}
