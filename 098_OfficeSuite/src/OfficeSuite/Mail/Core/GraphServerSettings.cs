using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.Core
{
   /// <summary>
   /// Used internally for connection to the servers
   /// Note: Required for testing settings connection to different servers
   /// </summary>
   public class GraphServerSettings : ExchangeServerSettings
   {
      /// <summary>
      /// Constructor
      /// </summary>
      public GraphServerSettings(string serverAddress, string autoDiscoverUrl) : base(ServerType.Graph, serverAddress, autoDiscoverUrl)
      {
      }
   }
}
