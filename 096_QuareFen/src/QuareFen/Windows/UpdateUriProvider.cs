/*
 * Builds the absolute URI of an application's package.appinstaller file on the update server for
 * the current environment. BuildUpdateUri picks a base URL from the environment read from test
 * configuration and appends the application name and relative path. It also collects query
 * parameters for OS version, client version, beta channel and permile. CreateUri and TryCreateUri
 * then merge those parameters into the URI's query. Failures surface as exceptions: an unsupported
 * environment, an empty application name, or a URL that is not absolute.
 */
using QuareFen.Configuration;
using QuareFen.Constants;

namespace QuareFen.Windows;

public class UpdateUriProvider : IUpdateUriProvider
{
    private readonly ITestConfiguration testConfiguration;
    private readonly IUpdateChannelTypeProvider updateChannelTypeProvider;
    private readonly IClientVersionProvider clientVersionProvider;
    private readonly ABTests.IPermileProvider permileProvider;

    public UpdateUriProvider(ITestConfiguration testConfiguration, IUpdateChannelTypeProvider updateChannelTypeProvider, IClientVersionProvider clientVersionProvider, ABTests.IPermileProvider permileProvider)
    {
        this.testConfiguration = testConfiguration;
        this.updateChannelTypeProvider = updateChannelTypeProvider;
        this.clientVersionProvider = clientVersionProvider;
        this.permileProvider = permileProvider;
    }

    public Uri GetUpdateUri(string applicationName)
    {
        return GetUpdateUriInternal(applicationName);
    }

    private Uri GetUpdateUriInternal(string applicationName)
    {
        return BuildUpdateUri("package.appinstaller", applicationName);
    }

    private Uri BuildUpdateUri(string relativePath, string applicationName)
    {
        var environmentType = testConfiguration.GetEnvironmenTypeOrDefault("UpdateChannel");
        const string stableBaseUrl = "https://applications.updates.example/api/v1/installs";
        const string testBaseUrl = "https://test.applications.updates.example/api/v1/installs";
        const string expBaseUrl = "https://exp.applications.updates.example/api/v1/installs";

        // Any environment other than Production, Test or Experimental stops here before the application name is
        // checked.
        var selectedBaseUrl = environmentType switch
        {
            EnvironmentType.Production => stableBaseUrl,
            EnvironmentType.Test => testBaseUrl,
            EnvironmentType.Experimental => expBaseUrl,
            _ => throw new NotSupportedException($"EnvironmentType {environmentType} is not supported")
        };

        // build update url
        if (string.IsNullOrEmpty(applicationName))
        {
            // An empty string is rejected here as well, not only null.
            throw new ArgumentNullException(nameof(applicationName));
        }
        // Ensure there's no double slash between the base update url and relative path
        string baseUrl = selectedBaseUrl.TrimEnd('/');
        string trimmedRelativePath = relativePath.TrimStart('/');
        
        // The application name is inserted as is, without escaping, between the base URL and the
        // file name.
        var url = $"{baseUrl}/{applicationName}/{trimmedRelativePath}";

        var queryParams = new Dictionary<string, string>
        {
            ["os_version"] = WindowsVersion.Current.ToString(),
            ["client_version"] = clientVersionProvider.GetClientVersion().ToString(),
        };

        if (this.updateChannelTypeProvider.GetUpdateChannelType() == UpdateChannelType.Beta)
        {
            queryParams["beta"] = "true";
        }

        // Only a result from 0 through 999 is sent; any other value leaves the permile parameter
        // out of the query.
        var permile = this.permileProvider.Provide(1000);
        if (permile >= 0 && permile <= 999)
        {
            queryParams["permile"] = permile.ToString();
        }

        return CreateUri(url, queryParams);
    }

    private Uri CreateUri(string url, Dictionary<string,string> queryParams)
    {
        if (TryCreateUri(url, queryParams, out Uri? uri))
        {
#pragma warning disable CS8603 // Possible null reference return.
            return uri;
#pragma warning restore CS8603 // Possible null reference return.
        }

        throw new InvalidOperationException("The URL is not a valid URI.");
    }

    private bool TryCreateUri(string url,Dictionary<string, string> queryParams, out Uri? uri)
    {
        uri = null;

        var success = false;
        // Uri.TryCreate alone decides success. The URI is then rebuilt with UriBuilder, so any
        // existing query values are kept and the new parameters are added or overwritten.
        // Parameters with an empty key or value are skipped, and ToString on the parsed collection
        // URL-encodes them. If anything inside the try throws, success stays true and uri keeps
        // the value from Uri.TryCreate, without the parameters.
        if (Uri.TryCreate(url, UriKind.Absolute, out uri))
        {
            success = true;
            try
            {
                UriBuilder uriBuilder = new UriBuilder(url);
                var query = System.Web.HttpUtility.ParseQueryString(uriBuilder.Query);
                
                foreach (var param in queryParams)
                {
                    if (!string.IsNullOrEmpty(param.Key) && !string.IsNullOrEmpty(param.Value))
                    {
                        query[param.Key] = param.Value;
                    }
                }
                
                uriBuilder.Query = query.ToString();
                uri = uriBuilder.Uri;
            }
            catch 
            { 
            }
        }

        return success;
    }
}
