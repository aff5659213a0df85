namespace Firebase.Cloud.Messaging.Url
{
    /// <summary>
    /// The host and port of the push service's connection endpoint.
    /// </summary>
    public class GUrl
    {
        public GUrl(string host, int port)
        {
            Host = host;
            Port = port;
        }

        public string Host { get; }

        public int Port { get; }
    }
}
