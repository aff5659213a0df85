/*
 * Holds an editable person name copied from an IPersonName, together with prefix and suffix choice
 * lists. Each list starts from a fixed set and gains the current value at its front when that
 * value is unusual. A PropertyChanged handler sets HasChanged on any change after construction,
 * and nothing in the class resets it.
 */
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Contacts.Common;
using Prism.Mvvm;
using Prism.Commands;

namespace OfficeSuite.Contacts.Wpf.ViewModels.Contacts;

public class ContactNameViewModel : BindableBase, IPersonName
{
    public ContactNameViewModel(IPersonName personName)
    {
        // With a null source, all five parts stay null and the choice lists hold only the fixed
        // entries.
        if (personName != null)
        {
            Prefix = personName.Prefix;
            FirstName = personName.FirstName;
            MiddleName = personName.MiddleName;
            LastName = personName.LastName;
            Suffix = personName.Suffix;
        }

        // Runs after the parts are copied, so a non-standard prefix or suffix is included. The
        // lists are not rebuilt if Prefix or Suffix change later.
        Prefixes = GenerateItems(prefixes, Prefix);
        Suffixes = GenerateItems(suffixes, Suffix);

        // Subscribed after the initial assignments, so copying the source name does not count as a
        // change.
        PropertyChanged += (_, _) => HasChanged = true;
    }

    /// <summary>
    /// Copies the fixed set into a list and inserts the item at index 0 when the item is not blank
    /// and not already present. For example, "Rev." gives "Rev." followed by the HashSet entries in
    /// its own enumeration order.
    /// </summary>
    private static IEnumerable<string> GenerateItems(ICollection<string> staticItems, string? item)
    {
        var items = staticItems.ToList();
        if (!staticItems.Contains(item) && !string.IsNullOrWhiteSpace(item))
        {
            items.Insert(0, item);
        }

        return items;
    }

    public bool HasChanged { get; private set; }
    private string? prefix;
    public string? Prefix
    {
        get => prefix;
        set => SetProperty(ref prefix, value, nameof(Prefix));
    }


    private string? firstName;
    public string? FirstName
    {
        get => firstName;
        set => SetProperty(ref firstName, value, nameof(FirstName));
    }


    private string? middleName;
    public string? MiddleName
    {
        get => middleName;
        set => SetProperty(ref middleName, value, nameof(MiddleName));
    }

    private string? lastName;
    public string? LastName
    {
        get => lastName;
        set => SetProperty(ref lastName, value, nameof(LastName));
    }

    private string? suffix;
    public string? Suffix
    {
        get => suffix;
        set => SetProperty(ref suffix, value, nameof(Suffix));
    }

    private static readonly ISet<string> suffixes = new HashSet<string>()
    {
        "I",
        "II",
        "III",
        "Jr.",
        "Sr."
    };

    private static readonly ISet<string> prefixes = new HashSet<string>()
    {
        "Dr.",
        "Miss",
        "Mr.",
        "Mrs.",
        "Ms.",
        "Prof."
    };

    public IEnumerable<string> Suffixes { get; }

    public IEnumerable<string> Prefixes { get; }
}
