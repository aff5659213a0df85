using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.AutoConfiguration.Interfaces;
using OfficeSuite.Mail.Common.Constants;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Organizer.App.Extensions;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Services;
using System.ComponentModel.DataAnnotations;

namespace OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Partial;

public class IncomingMailServerViewModel : MailServerViewModel
{
    /// <summary>
    /// The default is typically <see cref="MailSecureSocketOptions.SslTls"/> but for incoming we use <see cref="MailSecureSocketOptions.Auto"/>
    /// </summary>
    const MailSecureSocketOptions DefaultIncomingSecurityType = MailSecureSocketOptions.Auto; // with the new authentication mail now works using this as the default security
    const int NonSecureImapPort = 143;
    const int SecureImapPort = 993;

    const int NonSecurePop3Port = 110;
    const int SecurePop3Port = 995;

    EnumDescriptionMapping<MailAccountType> incomingMail;

    public IncomingMailServerViewModel(ILocalizationService localizaionService) : base(localizaionService, DefaultIncomingSecurityType)
    {
        MailTypes = [];
        InitMailTypes(localizaionService);

        ValidationRules[nameof(IncomingMail)] = ValidateIncomingMail;

        // Keeps the IncomingMail setter from resetting the port while defaults are being applied
        // at construction.
        UpdatingInternally = true; //this is necessary to avoid validation on set for the next calls
        ResetData();
        UpdatingInternally = false;
    }

    public override void ResetData()
    {
        // First throws if IMAP was filtered out of MailTypes, for example when its description is
        // empty.
        IncomingMail = MailTypes.First(mailType => mailType.EnumValue == MailAccountType.Imap);
        base.ResetData();
    }

    private IEnumerable<ValidationResult> ValidateIncomingMail(object arg)
    {
        if (arg is not EnumDescriptionMapping<MailAccountType> mailType || mailType.EnumValue == MailAccountType.None)
        {
            yield return new ValidationResult(OfficeStrings.FieldRequired);
        }
    }

    public List<EnumDescriptionMapping<MailAccountType>> MailTypes
    {
        get;
        private set;
    }

    public EnumDescriptionMapping<MailAccountType> IncomingMail
    {
        get => incomingMail;
        set
        {
            if (SetProperty(ref incomingMail, value) && !UpdatingInternally)
            {

                // A port the user typed is kept when the protocol changes; only a default port
                // follows the IMAP/POP3 choice.
                if (!IsServerPortSetByUser)
                {
                    SetDefaultSecurityTypePort();
                }
            }
        }
    }


    protected override void SetDefaultSecurityTypePort()
    {
        // Only SslTlsOnConnect and Auto pick the implicit-TLS ports 993/995; every other option,
        // None and STARTTLS included, picks the plain ports 143/110.
        if (SecurityType.EnumValue != MailSecureSocketOptions.SslTlsOnConnect && SecurityType.EnumValue != MailSecureSocketOptions.Auto) // none or STARTTLS
        {
            // Any type other than IMAP gets the POP3 port, since IMAP and POP3 are the only types
            // left in MailTypes.
            ServerPort = IncomingMail.EnumValue == MailAccountType.Imap ? NonSecureImapPort : NonSecurePop3Port;
        }
        else
        {
            ServerPort = IncomingMail.EnumValue == MailAccountType.Imap ? SecureImapPort : SecurePop3Port;
        }

        base.SetDefaultSecurityTypePort();
    }


    private void InitMailTypes(ILocalizationService localization)
    {
        // Only the protocols this view model has ports for are offered.
        foreach (MailAccountType mailType in Enum.GetValues(typeof(MailAccountType)).Cast<MailAccountType>().Where(accType =>
            accType is MailAccountType.Imap or MailAccountType.Pop3))
        {
            string description = mailType.ToDescription();
            // A type with no description is never offered to the user.
            if (!string.IsNullOrEmpty(description))
            {
                EnumDescriptionMapping<MailAccountType> map = new(mailType, description);
                MailTypes.Add(map);
            }
        }
    }
}
