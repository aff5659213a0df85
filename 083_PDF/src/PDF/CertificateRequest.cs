#pragma warning disable
using System.Windows.Interop;

namespace PDF
{
	/// <summary>
	/// Holds the fields of a certificate request; the constructor sets the required three and
	/// leaves the optional fields null.
	/// </summary>
	public class CertificateRequest
	{
		/// <summary>
		/// Constructor of the CertificateRequest class.
		/// </summary>
		public CertificateRequest(string _commonName, string _email, RSAKeySize _keySize)
		{
			commonName = _commonName;
			email = _email;
			keySize = _keySize;
			// Country, organisation name, organisation unit and password start as null, so
			// consumers must accept null for each.
			country = null;
			organisationName = null;
			organisationUnit = null;
			password = null;
		}

		/// <summary>
		/// Gets or sets the common name of the CertificateRequest.
		/// </summary>
		public string CommonName
		{
			get { return commonName; }
			set { commonName = value; }
		}

		/// <summary>
		/// Gets or sets the email of the CertificateRequest.
		/// </summary>
		public string Email
		{
			get { return email; }
			set { email = value; }
		}

		/// <summary>
		/// Gets or sets the key size of the CertificateRequest.
		///e.g. RSAKeySize.b2048
		/// </summary>
		public RSAKeySize KeySize
		{
			get { return keySize; }
			set { keySize = value; }
		}

		/// <summary>
		/// Gets or sets the country of the CertificateRequest.
		///e.g. "DE"
		/// </summary>
		public string Country
		{
			get { return country; }
			set { country = value; }
		}

		/// <summary>
		/// Gets or sets the organisation name of the CertificateRequest.
		/// </summary>
		public string OrganisationName
		{
			get { return organisationName; }
			set { organisationName = value; }
		}

		/// <summary>
		/// Gets or sets the organisation unit of the CertificateRequest.
		///e.g. "Accounting"
		/// </summary>
		public string OrganisationUnit
		{
			get { return organisationUnit; }
			set { organisationUnit = value; }
		}

		/// <summary>
		/// Gets or sets the password of the CertificateRequest.
		/// </summary>
		public string Password
		{
			get { return password; }
			set { password = value; }
		}

		/// <summary>
		/// Nothing here checks the values; empty or null strings are stored as given.
		/// </summary>
		string commonName;
		string email;
		RSAKeySize keySize;
		string country;
		string organisationName;
		string organisationUnit;
		string password;
	}
}
