namespace QuareFen.UetAnalytics
{
    /// <summary>The ad-tracking identity of one product build: its app id, store id, registry key and name.</summary>
    public class UetProductConfiguration
    {
        public UetProductConfiguration(string appId, string registryKey, string storeId, string appName)
        {
            AppId = appId;
            RegistryKey = registryKey;
            StoreId = storeId;
            AppName = appName;
        }

        public string AppId { get; }

        public string RegistryKey { get; }

        public string StoreId { get; }

        public string AppName { get; }
    }
}
