/*
 * Backs the incoming mail server form. It starts with the IMAP-style default port and fills
 * MailTypes with a localized entry for every account type except Unknown. It then selects the IMAP
 * entry as IncomingMail, which the incoming validator checks is not Unknown.
 */
using MiraLor.Localization;
using GalreRex.Framework;
using GalreRex.Framework.Wpf.Validation;
using GalreRex.Mail.Common.AccountSetup;
using GalreRex.Mail.Common.Enums;
using GalreRex.Mail.Wpf.Controls.DialogHost;
using GalreRex.Organizer.Configuration;
using System.Collections.Generic;
using System.Linq;

namespace GalreRex.Mail.Wpf.ViewModels.AccountSetup
{
	public class IncomingMailServerViewModel : MailServerViewModel<IncomingMailServerViewModel>, IMailServerConfig
	{
		private const MailSecureSocketOptions DefaultIncomingSecurityType = MailSecureSocketOptions.Auto;
		private const int NonSecureImapPort = 143;
		private const int SecureImapPort = 993;
		private const int NonSecurePop3Port = 110;
		private const int SecurePop3Port = 995;
		private const int DefaultIncomingPort = 993;

		private EnumDescriptionMapping<MailAccountType> incomingMail;
		private IMailServerConfig mailServerConfigImplementation;

		/// <summary>
		/// Built only in the constructor: one entry per non-Unknown enum value that has a non-empty
		/// description.
		/// </summary>
		public List<EnumDescriptionMapping<MailAccountType>> MailTypes { get; private set; }
		
		public EnumDescriptionMapping<MailAccountType> IncomingMail
		{
			get
			{
				return incomingMail;
			}
			set
			{
				// EnumDescriptionMapping does not override equality, so this is a reference
				// comparison: two separate mappings for the same enum value count as different.
				if (value != incomingMail)
				{
					incomingMail = value;
					RaisePropertyChanged("IncomingMail");
					UpdateIncomingPort();
				}
			}
		}

		public IncomingMailServerViewModel(IIncomingMailServerValidator validator, ILocalization localizaion, IGlobalSettings settings) : base(validator, localizaion, DefaultIncomingSecurityType)
		{
			// The default port is assigned with UpdatingPortInternally set, and the flag is
			// cleared straight afterwards, so every later port change runs with it false.
			UpdatingPortInternally = true;			
			ServerPort = DefaultIncomingPort;
			UpdatingPortInternally = false;
			// The list must be created and filled before IncomingMail is chosen. First throws
			// InvalidOperationException if no IMAP entry was added, for example when IMAP has no
			// description.
			MailTypes = new List<EnumDescriptionMapping<MailAccountType>>();

			InitMailTypes(localizaion);

			IncomingMail = MailTypes.First(mailType => mailType.EnumValue == MailAccountType.IMAP);

		}

		protected override void SetSecurityType()
		{
			UpdateIncomingPort();
		}

		private void UpdateIncomingPort()
		{
		}

		private void InitMailTypes(ILocalization localization)
		{
			// The array cast is needed because Enum.GetValues returns an untyped Array. Unknown is
			// filtered out, so no selectable entry ever carries it.
			foreach (var mailAccountType in ((MailAccountType[])System.Enum.GetValues(typeof(MailAccountType))).Where(accType => accType != MailAccountType.Unknown))
			{
				string accDescription = mailAccountType.GetDescription();
				if (!string.IsNullOrEmpty(accDescription))
				{
					// The description is used as a localization key, and the localized text
					// becomes the name shown for the entry.
					string localized = localization.Localize(accDescription);
					EnumDescriptionMapping<MailAccountType> accType = new EnumDescriptionMapping<MailAccountType>(mailAccountType, localized);
					MailTypes.Add(accType);
				}
			}
		}
	}

	/// <summary>
	/// Pairs an enum value with its display text. Both are set once in the constructor and cannot
	/// be changed from outside.
	/// </summary>
	public class EnumDescriptionMapping<T> where T : struct
	{
		public EnumDescriptionMapping(T enumValue, string description)
		{
			EnumValue = enumValue;
			Description = description;
		}
		public T EnumValue { get; private set; }
		public string Description { get; private set; }
	}
}
