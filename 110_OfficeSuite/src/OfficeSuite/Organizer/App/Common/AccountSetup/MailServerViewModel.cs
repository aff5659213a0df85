using System;
using System.Collections.Generic;
using System.Linq;
using MiraLor.Localization;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Validation;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.App.ViewModels.AccountSetup;
using OfficeSuite.Organizer.Core.Data;

namespace OfficeSuite.Organizer.App.Common.AccountSetup
{
	/// <summary>
	/// Contains Configuration Information about an IMAP/POP Server
	/// </summary>
	public abstract class MailServerViewModel<T> : BaseValidatedViewModel<T>, IMailServerConfig where T: BaseValidatedViewModel<T>, IMailServerConfig
	{
	    #region Private Fields

	    private string serverAddress;

        private int serverPort;

        private EnumDescriptionMapping<MailSecureSocketOptions> securityType;

        private string username;

        private string password;

        #endregion

	    #region Abstract
	    protected abstract void SetSecurityType();
		#endregion

		#region Constructors

		/// <summary>
		/// SecurityTypes must be filled before the default is picked, because First throws if no
		/// option with a description matches defaultOption.
		/// </summary>
		public MailServerViewModel(IMailServerValidator validator, ILocalization localization, MailSecureSocketOptions defaultOption)
			: base(validator)
		{
            SecurityTypes = new List<EnumDescriptionMapping<MailSecureSocketOptions>>();

            InitSecurityTypes(localization);

            securityType = SecurityTypes.First(secTypes => secTypes.EnumValue == defaultOption);

            // Any property change, including one raised by a subclass, marks the model dirty;
            // nothing here resets the flag.
            PropertyChanged += (sender, args) =>
                               {
                                   Dirty = true; // setting port and security type one after another results in having the wrong port used in the ui
                               };

		}

	    #endregion

		#region Public Properties

		public string ServerAddress
        {
            get { return serverAddress; }
			set
			{
				if (value != serverAddress)
				{
					serverAddress = value;
					RaisePropertyChanged("ServerAddress");
				}
			}
        }

		/// <summary>
		/// Nullable so the view can bind to an empty value. Zero in the backing field shows as
		/// null, and null is stored as 0.
		/// </summary>
		public double? ServerPort
		{
			get
			{
				if (serverPort == 0)
					return null;

				return serverPort;
			}
			set
			{
				// Compares through double so a null value (lifted comparison) counts as different
				// from any stored port, even 0.
				var val1 = value;
				double val2 = serverPort;
				
				if(val1 != val2)
				{
					// Truncates toward zero, e.g. 993.7 becomes 993. Values beyond int range are
					// not checked here.
					serverPort = value == null ? 0 : (int)value.Value;

                    // Ports written by code set UpdatingPortInternally first, so only edits from
                    // the user mark the port dirty.
                    if (!UpdatingPortInternally)
                    {
						PortDirty = true;// setting port and security type one after another results in having the wrong port used in the ui
					}

					RaisePropertyChanged("ServerPort");
				}
			}
		}

        /*
		 * Whereas ServerPort is of type double? and being used in the view to support
		 * NULL binding from XAML, for internal usage like when storing it into the
		 * database code we can just use int and avoid unncessary nullable conversions.
		 */
        public int ServerPortValue
        {
            get { return serverPort; }
        }

        int IMailServerConfig.ServerPort
        {
            get { return ServerPortValue; }
        }

        public string Username
        {
            get { return username; }
			set
			{
				if (value != username)
				{
					username = value;
					RaisePropertyChanged("Username");
				}
			}
        }

        public string Password
        {
            get { return password; }
			set
			{
				if (value != password)
				{
					password = value;
					RaisePropertyChanged("Password");
				}
			}
        }

        public EnumDescriptionMapping<MailSecureSocketOptions> SecurityType
        {
            get { return securityType; }
			set
			{
				if (value != securityType)
				{
					securityType = value;
				    // Runs before the change notification, so a port it sets is already in place
				    // when listeners react to SecurityType.
				    SetSecurityType();
					RaisePropertyChanged("SecurityType");
				}
			}
        }

        public List<EnumDescriptionMapping<MailSecureSocketOptions>> SecurityTypes { get; private set; }

        internal bool UpdatingPortInternally { get; set;}
        internal bool PortDirty { get; set; }

		public bool Dirty { get; set; }
		#endregion

		#region Private

        /// <summary>
        /// Options whose description is null or empty are skipped and never offered. The
        /// description is both the localization key and the fallback text.
        /// </summary>
        private void InitSecurityTypes(ILocalization localization)
        {
            foreach( MailSecureSocketOptions mailSecureSocketOption in Enum.GetValues(typeof(MailSecureSocketOptions)) )
			{
				var description = mailSecureSocketOption.GetDescription( );
				if(! string.IsNullOrEmpty(description))
				{
					//Use description as key and try to localize
					string displayText = localization.Localize(description);

					var enumDescriptionmapping = new EnumDescriptionMapping<MailSecureSocketOptions>(mailSecureSocketOption, displayText);
					SecurityTypes.Add(enumDescriptionmapping);
				}
			}
        }


		#endregion
	}
}
