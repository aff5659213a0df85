/*
 * A compose validator that can also check a single email address string.
 */
using OfficeSuite.Framework.Wpf.Validation;

namespace OfficeSuite.Mail.Wpf.Validation;

public interface IComposeValidator : IValidator
{
    bool IsValidEmailAddress(string emailAddress);
}
