/*
 * Turns a server-relative contacts resource path into an absolute Uri based on the account's
 * stored contacts server address.
 */
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Framework.Extensions;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System;
using System.Net.Http;
using System.Reactive;

namespace OfficeSuite.Contacts.Core.Services;

internal class ContactsAddressService : IContactsAddressService
{
    private readonly IAccountSettingsService accountSettingsService;

    public ContactsAddressService(IAccountSettingsService accountSettingsService)
    {
        this.accountSettingsService = accountSettingsService;
    }

    public Uri BuildResourceUri(string resourceRelativeUri)
    {
        var homeAddress = accountSettingsService
            .GetValue(ContactsAccountSettingsDefinitions.ContactsServerAddress);

        var collectionHomeUri = new Uri(homeAddress);

        // A path that already starts with the home address's path replaces that path on the home
        // scheme and host. For example, home path '/dav/books/' with resource '/dav/books/c1.vcf'
        // gives path '/dav/books/c1.vcf'. Other paths go through UrlCombine.
        if (resourceRelativeUri.StartsWith(collectionHomeUri.AbsolutePath))
        {
            return new UriBuilder(homeAddress)
            {
                Path = resourceRelativeUri
            }.Uri;
        }

        return new Uri(homeAddress.UrlCombine(resourceRelativeUri));
    }
}
