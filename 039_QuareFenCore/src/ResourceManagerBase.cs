using System.Globalization;
using System.Resources;

namespace QuareFen.Core
{
    /// <summary>
    /// A string table behind a designer class: the derived class hands on the designer's
    /// ResourceManager and its Culture.
    /// </summary>
    public abstract class ResourceManagerBase : IResourceManager
    {
        public abstract CultureInfo CultureInfo { get; set; }

        protected abstract ResourceManager ResourceManager { get; }

        public string GetString(string key)
        {
            return ResourceManager.GetString(key, CultureInfo);
        }
    }
}
