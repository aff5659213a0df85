using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System;

namespace OfficeSuite.Organizer.Core.Services
{
    class ServerProviderTypeService : IServerProviderTypeService
    {
        public ServerProviderType GetServerProviderType(String emailAddress)
        {
            // Matches substrings in order; the first matching rule wins. An address containing
            // none of them is Other. Matching is case-sensitive and throws on null.
            var serverProviderType = ServerProviderType.Other;
            if (emailAddress.Contains("@gmail"))
                serverProviderType = ServerProviderType.GMail;
            else if (emailAddress.Contains("@icloud"))
                serverProviderType = ServerProviderType.ICloud;
            else if (emailAddress.Contains("@aol"))
                serverProviderType = ServerProviderType.AOL;
            else if (emailAddress.Contains("@yahoo"))
                serverProviderType = ServerProviderType.Yahoo;
            else if (emailAddress.Contains("@quarefen"))
                serverProviderType = ServerProviderType.QuareFen;
            else if (emailAddress.Contains("@outlook") || emailAddress.Contains("hotmail") || emailAddress.Contains("@live.com"))
                serverProviderType = ServerProviderType.Hotmail;
            else if (emailAddress.Contains("office365"))
                serverProviderType = ServerProviderType.Office365;
            return serverProviderType;
        }

        public string? GetDomainByServerProviderType(ServerProviderType serverProviderType)
        {
            string? domain = null;
            // Types with no listed case, such as Other, return null.
            switch (serverProviderType)
            {
                case ServerProviderType.AOL:
                    domain = "aol.com";
                    break;
                case ServerProviderType.Hotmail or ServerProviderType.ExchangeOnline:
                    domain = "outlook.com";
                    break;
                case ServerProviderType.ICloud:
                    domain = "icloud.com";
                    break;
                case ServerProviderType.QuareFen:
                    domain = "quarefen.com";
                    break;
                case ServerProviderType.Yahoo:
                    domain = "yahoo.com";
                    break;
                case ServerProviderType.GMail:
                    domain = "gmail.com";
                    break;
                case ServerProviderType.Office365:
                    domain = "office365.com";
                    break;
            }
            return domain;
        }

    }
}
