using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Mail.AutoConfiguration.ConnectionTesting.Clients;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Exceptions;
using System.Net;
using OfficeSuite.Organizer.Exchange.Helpers;

namespace OfficeSuite.Organizer.Exchange.ConnectionTesting;

internal class ExchangeConnectionTestClient : IExchangeConnectionTestClient
{
    // Private members
    private string? host;
    /// <summary>
    /// Built lazily, so the service exists only once a property or method of this client is used.
    /// The instance is then reused for both connect and authenticate.
    /// </summary>
    private readonly Lazy<ExchangeService> exchangeServiceLazy = new(() =>
    {
        return new ExchangeService(ExchangeVersion.Exchange2013, TimeZoneInfo.Utc, new EwsHttpWebRequestFactory());
    });

    // IConnectionTestClient implementations
    public System.Net.Security.RemoteCertificateValidationCallback? ServerCertificateValidationCallback { get => ExchangeService.ServerCertificateValidationCallback; set => ExchangeService.ServerCertificateValidationCallback = value; }
    /// <summary>
    /// The test client keeps no connection open, so it always reports connected. Reachability is
    /// shown only by ConnectAsync not throwing.
    /// </summary>
    public bool IsConnected => true;
    public bool IsAuthenticated { get; private set; }
    public bool IsAuthenticatable => true;

    /// <summary>
    /// The host must be a full absolute URL, since it becomes the service Url. Port and socket
    /// options are not used.
    /// </summary>
    public async Task ConnectAsync(string host, int port = 0, MailSecureSocketOptions options = MailSecureSocketOptions.None, CancellationToken cancellationToken = default)
    {
        this.host = host;
        // Connect to the Exchange server
        // Try to connect to the Exchange server
        try
        {
            ExchangeService.Url = new Uri(host);
            // Binding the Inbox is the probe request. The bind is synchronous, so it runs on a
            // worker thread to keep the caller free.
            await Task.Run(() => Microsoft.Exchange.WebServices.Data.Folder.Bind(ExchangeService, WellKnownFolderName.Inbox, cancellationToken));
        }
        catch (ServiceRequestException e) when (ServiceExceptionHelper.IsAuhtenticationFailed(e))
        {
            // If the exception is an authentication exception, ignore the exception - this shows that the server exists
        }
        catch (ServiceRequestException e) when (ServiceExceptionHelper.IsCertificateValidationFailed(e))
        {
            // If there is a certificate validation error, throw CertificateValidationFailedException since that should be handled by the calling code
            throw new CertificateValidationFailedException(e.Message, e);
        }
        catch(ServiceRequestException e) when (ServiceExceptionHelper.IsServerNotFoundException(e))
        {
             // If the exception is a server not found exception, throw ServerNotFoundException
                throw new ServerNotFoundException(e.Message, e);
        }
        
    }

    public void Disconnect(bool quit, CancellationToken cancellationToken = default)
    {
        // Note: no need for disconnect...
    }

    // Private Members
    private ExchangeService ExchangeService => exchangeServiceLazy.Value;

    // IExchangeConnectionTestClient implementations
    public async Task AuthenticateAsync(string username, string password, bool isOauth = false, CancellationToken cancellationToken = default)
    {
        // Relies on the host stored by ConnectAsync. A null host makes the Uri constructor throw
        // before any request is sent.
        try
        {
            ExchangeService.Url = new(host);
            if (isOauth)
            {
                // For OAuth, the password parameter carries the access token and the username is
                // ignored.
                ExchangeService.Credentials = new OAuthCredentials(password);
            }
            else
            {
                ExchangeService.Credentials = new NetworkCredential(username, password);
            }
            // The same Inbox bind as in ConnectAsync, now with credentials. IsAuthenticated is set
            // only if it succeeds and never goes back to false.
            await Task.Run(() => Microsoft.Exchange.WebServices.Data.Folder.Bind(ExchangeService, WellKnownFolderName.Inbox, cancellationToken));
            
            IsAuthenticated = true;
        }
        // Wrong username or password
        catch (ServiceRequestException e) when (ServiceExceptionHelper.IsAuhtenticationFailed(e))
        {
            // Here an authentication failure is a real error, while in ConnectAsync it only proves
            // the server exists.
            throw new AuthenticationFailedException(e.Message, e);
        }
        catch (ServiceRequestException e) when (ServiceExceptionHelper.IsCertificateValidationFailed(e))
        {
            // If there is a certificate validation error, throw CertificateValidationFailedException since that should be handled by the calling code
            throw new CertificateValidationFailedException(e.Message, e);
        }
        catch (ServiceRequestException e) when (ServiceExceptionHelper.IsServerNotFoundException(e))
        {
             // If the exception is a server not found exception, throw ServerNotFoundException
                throw new ServerNotFoundException(e.Message, e);
        }
    }

    public void Dispose()
    {
    }
}
