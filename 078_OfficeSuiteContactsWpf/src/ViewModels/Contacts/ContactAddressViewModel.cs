/*
 * Presents one postal address for editing and display, and maps its country onto a name from the
 * globalization country list. The constructor stores the eight fields, then replaces a country
 * missing from Countries with a name found by two-letter code, exact name or best fuzzy match, or
 * else adds the raw value to Countries. Street, City, County, Country and Zip each announce
 * changes to PresentationString and IsNotEmpty, which are recomputed on every read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Prism.Mvvm;
using QuareFen.Globalization;

namespace OfficeSuite.Contacts.Wpf.ViewModels.Contacts;

public class ContactAddressViewModel : BindableBase
{
    /// <summary>
    /// Each instance builds its own set, so a raw country the constructor adds appears only in this
    /// instance's list.
    /// </summary>
    public ISet<string> Countries { get; } = new SortedSet<string>(
        from c in QuareFen.Globalization.Country.All
        select c.Name);

    public ContactAddressViewModel()
    {
    }

    public ContactAddressViewModel(
        string street,
        string city,
        string county,
        string country,
        string zip,
        string mailingName,
        string purpose,
        string extendedAddress)
    {
        Street = street;
        City = city;
        County = county;
        Country = country;
        Zip = zip;
        MailingName = mailingName;
        Purpose = purpose;
        ExtendedAddress = extendedAddress;
        // Only a non-empty country that is not already a listed name is looked up. A value that no
        // lookup resolves is kept unchanged and added to Countries, so the set still holds the
        // current value.
        if (!string.IsNullOrEmpty(Country) && !Countries.Contains(Country))
        {
            // value is old not normalized value
            var countryRecord = QuareFen.Globalization.Country.FindByTwoLetterCode(Country) ?? FindByCountryNameFuzzy(Country);
            if (countryRecord != null)
            {
                Country = countryRecord.Name;
            }
            else
            {
                Countries.Add(Country);
            }
        }
    }

    /// <summary>
    /// Tries an exact name first. Otherwise it scans every country and keeps the highest match
    /// value among the matches FuzzyMatch accepts. Because the comparison is strict, the earlier
    /// country wins a tie. Returns null for null or empty input, or when nothing matches.
    /// </summary>
    private static Country? FindByCountryNameFuzzy(string countryName)
    {
        Country? country = null;
        if (!string.IsNullOrEmpty(countryName))
        {
            country = QuareFen.Globalization.Country.FindByCountryNameExact(countryName);
            if (country == null)
            {
                var maximum = int.MinValue;
                foreach (var countryInList in QuareFen.Globalization.Country.All)
                {
                    if (FuzzySearch.FuzzyMatch(countryName, countryInList.Name, out var matchValue)
                        && maximum < matchValue)
                    {
                        maximum = matchValue;
                        country = countryInList;
                    }
                }
            }
        }

        return country;
    }

    /// <summary>
    /// Assigns all eight fields, so changed address fields raise notifications. The country is
    /// taken as it is, without the constructor's normalization.
    /// </summary>
    internal void CopyFrom(ContactAddressViewModel address)
    {
        Street = address.Street;
        City = address.City;
        County = address.County;
        Country = address.Country;
        Zip = address.Zip;
        MailingName = address.MailingName;
        Purpose = address.Purpose;
        ExtendedAddress = address.ExtendedAddress;
    }

    /// <summary>
    /// Resets only the five fields that feed PresentationString and IsNotEmpty. MailingName,
    /// Purpose and ExtendedAddress keep their values.
    /// </summary>
    internal void Clear()
    {
        Street = null;
        City = null;
        Country = null;
        County = null;
        Zip = null;
    }

    private string? street;
    public string? Street
    {
        get => street;
        set
        {
            // SetProperty returns true only when the value actually changed, so the dependent
            // notifications fire only then. The same pattern repeats in the setters below.
            if (SetProperty(ref street, value, nameof(Street)))
            {
                RaisePresentationChanged();
            }
        }
    }

    private string? city;
    public string? City
    {
        get => city;
        set
        {
            if (SetProperty(ref city, value, nameof(City)))
            {
                RaisePresentationChanged();
            }
        }
    }

    private string? county;
    public string? County
    {
        get => county;
        set
        {
            if (SetProperty(ref county, value, nameof(County)))
            {
                RaisePresentationChanged();
            }
        }
    }

    private string? country;
    public string? Country
    {
        get => country;
        set
        {
            if (SetProperty(ref country, value, nameof(Country)))
            {
                RaisePresentationChanged();
            }
        }
    }

    private string? zip;
    public string? Zip
    {
        get => zip;
        set
        {
            if (SetProperty(ref zip, value, nameof(Zip)))
            {
                RaisePresentationChanged();
            }
        }
    }

    public string? MailingName { get; private set; }
    public string? Purpose { get; private set; }
    public string? ExtendedAddress { get; private set; }

    /// <summary>
    /// Builds up to three lines: the street, then the city, zip and county joined by spaces, then
    /// the country. The middle line keeps the separators of its empty parts. For example, City
    /// "Springfield", Zip null and County "IL" give "Springfield  IL", with two spaces. TrimEnd
    /// drops the trailing line break when Country is blank.
    /// </summary>
    public string? PresentationString
    {
        get
        {
            var sb = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(Street))
            {
                sb.Append(Street);
                sb.AppendLine();
            }

            if (!string.IsNullOrWhiteSpace(City)
                || !string.IsNullOrWhiteSpace(Zip)
                || !string.IsNullOrWhiteSpace(County))
            {
                sb.Append(City);
                sb.Append(" ");
                sb.Append(Zip);
                sb.Append(" ");
                sb.Append(County);
                sb.AppendLine();
            }

            if (!string.IsNullOrWhiteSpace(Country))
            {
                sb.Append(Country);
            }

            return sb.ToString().TrimEnd();
        }
    }

    public bool IsNotEmpty
    {
        get
        {
            return !string.IsNullOrWhiteSpace(Street) ||
                   !string.IsNullOrWhiteSpace(City) ||
                   !string.IsNullOrWhiteSpace(Zip) ||
                   !string.IsNullOrWhiteSpace(County) ||
                   !string.IsNullOrWhiteSpace(Country);
        }
    }

    /// <summary>
    /// Both properties are computed with no backing field, so bindings learn of changes only
    /// through these notifications.
    /// </summary>
    private void RaisePresentationChanged()
    {
        RaisePropertyChanged("PresentationString");
        RaisePropertyChanged("IsNotEmpty");
    }

    public ContactAddressViewModel Clone()
    {
        // Goes through the constructor, so the copy gets a fresh Countries set and its country is
        // normalized again.
        return new ContactAddressViewModel(Street, City, County, Country, Zip, MailingName, Purpose, ExtendedAddress);
    }
}
