/*
 * Turns a resource path from the calendar server into an absolute URI, based on the server address
 * stored in the account settings.
 */
using System;

using OfficeSuite.Calendar.Common;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Framework.Extensions;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Calendar.Core.Services;

internal class CalendarAddressService : ICalendarAddressService
{
    private readonly IAccountSettingsService accountSettingsService;

    public CalendarAddressService(IAccountSettingsService accountSettingsService)
    {
        this.accountSettingsService = accountSettingsService;
    }

    public Uri BuildResourceUri(string resourceRelativeUri)
    {
        string baseUri = accountSettingsService.GetValue<string>(CalendarAccountSettingsDefinitions.CalendarServerAddress);

        // The Uri constructor throws when the stored address is null or not an absolute URI.
        Uri calendarHome = new Uri(baseUri);
        if (resourceRelativeUri.StartsWith(calendarHome.AbsolutePath))
        {
            return new UriBuilder(baseUri) { Path = resourceRelativeUri }.Uri;
        }
        else
        {
            return new Uri(baseUri.UrlCombine(resourceRelativeUri));
        }
    }
}
