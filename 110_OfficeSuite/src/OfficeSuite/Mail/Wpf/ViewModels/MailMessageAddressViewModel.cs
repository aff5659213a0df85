/*
 * Holds one mail address with an optional display name and a validity flag, and formats them for
 * display. The constructor and the setter both reject a null or empty Address through Guard. The
 * parameterless constructor leaves Address null until it is set.
 */
using GalaSoft.MvvmLight;
using OfficeSuite.Framework;
using System;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    public class MailMessageAddressViewModel : ViewModelBase
    {
        private string address;

        public MailMessageAddressViewModel()
        {
        }

        public MailMessageAddressViewModel(string name, string address, bool isValid)
        {
            Guard.Against<ArgumentNullException>(string.IsNullOrEmpty(address), "address cannot be empty string or null");

            this.Name = name;
            this.Address = address;
            this.IsValid = isValid;
        }

        public string Address
        {
            get
            {
                return this.address;
            }
            set
            {
                Guard.Against<ArgumentNullException>(string.IsNullOrEmpty(value), "address cannot be empty string or null");

                this.address = value;
            }
        }

        public string Name { get; set; }

        public string DisplayName
        {
            get
            {
                // Shows only the address when there is no name, or when the name equals the
                // address ignoring case. Otherwise name N and address A give "N <A>".
                if (string.IsNullOrEmpty(this.Name))
                {
                    return this.Address;
                }
                else
                {
                    return string.Equals(this.Name, this.Address, StringComparison.InvariantCultureIgnoreCase) ?
                        this.Address : this.Name + " <" + this.Address + ">";
                }
            }
        }

        public bool IsValid { get; set; }
    }
}
