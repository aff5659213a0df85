/*
 * Finds the EmailContact entries for one email address string.
 */
using System.Collections.Generic;
using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Contacts.Core.Interfaces;

public interface IEmailContactService
{
    IEnumerable<EmailContact> Search(string email);
}
