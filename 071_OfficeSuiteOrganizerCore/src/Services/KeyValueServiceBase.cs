/*
 * Converts typed setting values to and from invariant strings, and encrypts or decrypts them with
 * a fixed key through the Encryptor helper, for derived settings services.
 */
using System;
using System.Globalization;
using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.Core.Services
{
    public abstract class KeyValueServiceBase
    {
        private const string password = "ENCRYPTION_PASSWORD_PLACEHOLDER";
        /// <summary>
        /// ValueToString converts to UTC before formatting and StringToValue parses with
        /// AdjustToUniversal, so a DateTime round-trips as UTC with fractional seconds dropped.
        /// </summary>
        private static string dateTimeFormat = "yyyy-MM-dd HH:mm:ssZ";

        protected readonly ILogger logger;

        public KeyValueServiceBase(ILogger logger)
        {
            this.logger = logger;
        }

        protected string ValueToString<T>(T value)
        {
            string stringValue = null;

            if (typeof(T).IsEnum)
            {
                // Enums are stored as their underlying integer, e.g. a value whose underlying
                // number is 2 becomes "2"; Enum.Parse in StringToValue accepts that digit string
                // as well as a name, ignoring case.
                stringValue = Convert.ChangeType(value, typeof(T).GetEnumUnderlyingType()).ToString();
            }
            else if (typeof(T) == typeof(DateTime))
            {
                var dateTimeValue = (DateTime)(object)value;

                dateTimeValue = dateTimeValue.ToUniversalTime();
                stringValue = dateTimeValue.ToString(dateTimeFormat, CultureInfo.InvariantCulture);
            }
            else if (value != null)
            {
                // A null value of any other type leaves the result null.
                stringValue = Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture).ToString();
            }

            return stringValue;
        }

        protected T StringToValue<T>(string stringValue)
        {
            T value;
            if (typeof(T).IsEnum)
            {
                value = (T)Enum.Parse(typeof(T), stringValue, true);
            }
            else if (typeof(T) == typeof(DateTime))
            {
                value = (T)(object)DateTime.ParseExact(
                    stringValue,
                    dateTimeFormat,
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.AdjustToUniversal);
            }
            else
            {
                value = (T)Convert.ChangeType(stringValue, typeof(T));
            }

            return value;
        }

        protected string EncryptValue<T>(T value)
        {
            // Calls ToString on the value, so a null value throws; SettingsServiceBase.SetValue
            // replaces a null string with an empty one before calling this.
            return Encryptor.Encrypt(value.ToString(), password);
        }

        protected string DecryptValue<T>(T value)
        {
            return Encryptor.Decrypt(value.ToString(), password);
        }
    }
}
