using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.Core
{
   /// <summary>
   /// Used internally for connection to the servers
   /// Note: Required for testing settings connection to different servers
   /// </summary>
   public class ExchangeServerSettings : MailServerSettings
   {
      /// <summary>
      /// Constructor
      /// </summary>
      public ExchangeServerSettings(string serverAddress, string autoDiscoverUrl) : base(ServerType.Exchange, serverAddress)
      {
         AutoDiscoverUrl = autoDiscoverUrl;
      }

      /// <summary>
      /// Lets subclasses pass their own server type instead of EWS.
      /// </summary>
      protected ExchangeServerSettings(ServerType serverType, string serverAddress, string autoDiscoverUrl) : base(serverType, serverAddress)
      {
         AutoDiscoverUrl = autoDiscoverUrl;
      }

      /// <summary>
      /// URL for ServerAccess during autodiscover process
      /// </summary>
      public string AutoDiscoverUrl { get; }

      /// <summary>
      /// Changes the address after construction, for example once autodiscover has found the real
      /// server.
      /// </summary>
      public void UpdateServerAddress(string serverAddress)
      {
         ServerAddress = serverAddress;
      }
   }
}
