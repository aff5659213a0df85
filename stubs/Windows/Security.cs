// Stand-in for the Windows Runtime web account, buffer and system-identification types (Windows.Security.*,
// Windows.Storage.Streams, Windows.System.Profile, Windows.System.Profile.SystemManufacturers): the suite's calls only.
// The operating system's account broker is a sign-in service and is not rebuilt: it knows no
// account provider, so no account is ever found.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Windows.Security.Credentials
{
    public sealed class WebAccountProvider
    {
    }

    public sealed class WebAccount
    {
        public IReadOnlyDictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }
}

namespace Windows.Security.Authentication.Web.Core
{
    using Windows.Security.Credentials;

    public enum WebTokenRequestStatus
    {
        Success,
        UserCancel,
        AccountSwitch,
        UserInteractionRequired,
        AccountProviderNotAvailable,
        ProviderError,
    }

    public sealed class WebProviderError
    {
    }

    public static class WebAuthenticationCoreManager
    {
        public static Task<WebAccountProvider> FindAccountProviderAsync(string webAccountProviderId, string authority) =>
            Task.FromResult<WebAccountProvider>(null);

        public static Task<WebAccount> FindAccountAsync(WebAccountProvider provider, string webAccountId) =>
            Task.FromResult<WebAccount>(null);
    }
}

namespace Windows.Storage.Streams
{
    public interface IBuffer
    {
        uint Capacity { get; }
        uint Length { get; set; }
    }

    public sealed class Buffer : IBuffer
    {
        internal readonly byte[] Data;

        public Buffer(uint capacity)
        {
            Data = new byte[capacity];
        }

        public uint Capacity => (uint)Data.Length;
        public uint Length { get; set; }
    }
}

namespace Windows.Security.Cryptography
{
    using global::System.Text;
    using Windows.Storage.Streams;

    public static class CryptographicBuffer
    {
        /// <summary>
        /// The buffer's bytes up to its length as lowercase hex.
        /// </summary>
        public static string EncodeToHexString(IBuffer buffer)
        {
            var data = ((Buffer)buffer).Data;
            var hex = new StringBuilder((int)buffer.Length * 2);
            for (int i = 0; i < buffer.Length; i++)
            {
                hex.Append(data[i].ToString("x2"));
            }

            return hex.ToString();
        }
    }
}

namespace Windows.System.Profile
{
    using Windows.Storage.Streams;

    public sealed class SystemIdentificationInfo
    {
        private SystemIdentificationInfo()
        {
        }

        public IBuffer Id { get; }
    }

    /// <summary>
    /// The operating system's hardware-based identifier is a device's and is not rebuilt: without the
    /// Windows Runtime none can be read, and callers fall back to an identifier of their own.
    /// </summary>
    public static class SystemIdentification
    {
        public static SystemIdentificationInfo GetSystemIdForPublisher() =>
            throw new global::System.PlatformNotSupportedException("The system identifier needs the Windows Runtime.");
    }
}

namespace Windows.System.Profile.SystemManufacturers
{
    /// <summary>
    /// The firmware's manufacturer and product names are a device's and are not rebuilt: without the
    /// Windows Runtime none can be read, and callers fall back to "Unknown".
    /// </summary>
    public static class SystemSupportInfo
    {
        public static SystemSupportDeviceInfo LocalDeviceInfo =>
            throw new global::System.PlatformNotSupportedException("The device information needs the Windows Runtime.");
    }

    public sealed class SystemSupportDeviceInfo
    {
        private SystemSupportDeviceInfo()
        {
        }

        public string SystemManufacturer { get; }

        public string SystemProductName { get; }
    }
}
