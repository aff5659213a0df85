using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.Core
{
   /// <summary>
   /// Used internally for connection to the servers
   /// Note: Required for testing settings connection to different servers
   /// </summary>
   public class MailServerSettings
   {
      /// <summary>
      /// Constructor
      /// </summary>
      public MailServerSettings(ServerType serverType, string serverAddress, int serverPort,MailSecureSocketOptions socketOptions)
         : this(serverType, serverAddress, serverPort, socketOptions, true)
      {
         // The chained constructor already sets these values, so assigning them again here changes
         // nothing.
         ServerType = serverType;
         ServerAddress = serverAddress;
         ServerPort = serverPort;
         SocketOptions = socketOptions;
      }

      /// <summary>
      /// Defaults to true; only the five-argument constructor can set it to false.
      /// </summary>
      public bool ServerRequiresDomain { get; } = true;

      /// <summary>
      /// Constructor
      /// </summary>
      public MailServerSettings(ServerType serverType, string serverAddress, int serverPort, MailSecureSocketOptions socketOptions, bool serverRequiresDomain)
      {
         ServerType = serverType;
         ServerAddress = serverAddress;
         ServerPort = serverPort;
         SocketOptions = socketOptions;
         ServerRequiresDomain = serverRequiresDomain;
      }

      /// <summary>
      /// Leaves ServerPort at 0 and SocketOptions at their default, for server types that connect
      /// by address only.
      /// </summary>
      protected MailServerSettings(ServerType serverType, string serverAddress)
      {
         ServerType = serverType;
         ServerAddress = serverAddress;
      }

      /// <summary>
      /// Type of server [POP3, Outlook...]
      /// </summary>
      public ServerType ServerType { get; }

      /// <summary>
      /// Address of the LIVE server
      /// </summary>
      public string ServerAddress { get; protected set; }

      /// <summary>
      /// Port of the live server
      /// </summary>
      public int ServerPort { get; }

      /// <summary>
      /// Set the settings for Socket options
      /// </summary>
      public MailSecureSocketOptions SocketOptions { get; }


      /// <summary>
      /// Default stands for an unknown server with no address and port 0; being a public static
      /// field, it can be reassigned from anywhere.
      /// </summary>
      public static MailServerSettings Default = new MailServerSettings(ServerType.None, null, 0, MailSecureSocketOptions.None, true);
   }
}
