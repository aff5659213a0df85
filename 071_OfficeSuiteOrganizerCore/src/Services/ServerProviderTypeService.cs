/*
 * Guesses a mail provider from substrings of an email address, and maps a provider back to its
 * default domain.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System;

namespace OfficeSuite.Organizer.Core.Services
{
    class ServerProviderTypeService : IServerProviderTypeService
    {
        public ServerProviderType GetServerProviderType(String emailAddress)
        {
            var serverProviderType = ServerProviderType.Other;
            if (emailAddress.Contains("@gmail"))
                serverProviderType = ServerProviderType.Gmail;
            else if (emailAddress.Contains("@icloud"))
                serverProviderType = ServerProviderType.Icloud;
            else if (emailAddress.Contains("@aol"))
                serverProviderType = ServerProviderType.Aol;
            else if (emailAddress.Contains("@yahoo"))
                serverProviderType = ServerProviderType.Yahoo;
            else if (emailAddress.Contains("@quarefen"))
                serverProviderType = ServerProviderType.QuareFen;
            else if (emailAddress.Contains("@outlook") || emailAddress.Contains("hotmail") || emailAddress.Contains("@live.com"))
                serverProviderType = ServerProviderType.OutlookHotmail;
            else if (emailAddress.Contains("office365"))
                serverProviderType = ServerProviderType.Microsoft365Exchange;
            return serverProviderType;
        }

        public string? GetDomainByServerProviderType(ServerProviderType serverProviderType)
        {
            string? domain = null;
            switch (serverProviderType)
            {
                case ServerProviderType.Aol:
                    domain = "aol.com";
                    break;
                // ExchangeOnline shares the outlook.com domain with OutlookHotmail, though
                // GetServerProviderType never returns ExchangeOnline.
                case ServerProviderType.OutlookHotmail or ServerProviderType.ExchangeOnline:
                    domain = "outlook.com";
                    break;
                case ServerProviderType.Icloud:
                    domain = "icloud.com";
                    break;
                case ServerProviderType.QuareFen:
                    domain = "quarefen.com";
                    break;
                case ServerProviderType.Yahoo:
                    domain = "yahoo.com";
                    break;
                case ServerProviderType.Gmail:
                    domain = "gmail.com";
                    break;
                case ServerProviderType.Microsoft365Exchange:
                    domain = "office365.com";
                    break;
            }
            // Other, and any provider not listed above, gives null.
            return domain;
        }

    }
}
