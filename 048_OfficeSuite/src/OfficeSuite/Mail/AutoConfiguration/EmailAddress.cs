using System.Linq;
namespace OfficeSuite.Mail.AutoConfiguration;

public class EmailAddress
{
    private readonly string email;
    private string domain;

    /// <summary>
    /// The address is not validated. A null value only fails later, when Domain is read.
    /// </summary>
    public EmailAddress(string email)
    {
        this.email = email;
    }

    public string Domain
    {
        get
        {
            // Computed once and cached, since GetDomain never returns null.
            if (domain == null)
            {
                domain = GetDomain(email);
            }

            return domain;
        }
    }

    public override string ToString()
    {
        return email;
    }

    private static string GetDomain(string email)
    {
        return email.Split('@').LastOrDefault() ?? string.Empty;
    }
}
