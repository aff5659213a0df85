/*
 * Turns vCard text into contact entities. The static parser splits the string into individual
 * vCards, and the injected factory converts each one. Results are gathered eagerly into a list in
 * the order the parser yields them.
 */
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.VCardParser;
using OfficeSuite.Framework;

namespace OfficeSuite.Contacts.Core.Helpers;

public class ContactsDeserializer : IContactsDeserializer
{
    private readonly ILogger logger;
    private readonly IVCardToContactFactory vCardToContactFactory;

    public ContactsDeserializer(ILogger logger, IVCardToContactFactory vCardToContactFactory)
    {
        this.logger = logger;
        this.vCardToContactFactory = vCardToContactFactory;
    }

    public IEnumerable<Contact> Deserialize(string vCardString)
    {
        var result = new List<Contact>();
        foreach (var vCard in Deserializer.GetVCards(vCardString))
        {
            // Every vCard goes to the factory with the same fixed extra arguments: null, null and
            // 0ul.
            var contact = vCardToContactFactory.Create(vCard, null, null, 0ul);
            result.Add(contact);
        }

        return result;
    }
}
