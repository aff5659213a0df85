/*
 * Bundles the encryption choices for a document: two passwords, permission bits, metadata
 * encryption and the crypt method.
 */
using PDF;

namespace PDF.Controls
{
	public class SecuritySettings {
		public int Permissions { get; set; }

		public string UserPassword {get;set;}

		public string OwnerPassword {get;set;}

		public bool EncryptMetadata { get; set; }

		public CryptMethod EncryptionMethod { get; set; }

		public SecuritySettings(string userPassword, string ownerPassword, int permissions, bool encryptMetadata, CryptMethod encryptionMethod) {
			UserPassword = userPassword;
			OwnerPassword = ownerPassword;
			Permissions = permissions;
			EncryptMetadata = encryptMetadata;
			EncryptionMethod = encryptionMethod;
		}

		public SecuritySettings() {

		}

		/// <summary>
		/// Built by the parameterless constructor, so passwords are null, Permissions is 0 and
		/// EncryptMetadata is false.
		/// </summary>
		public static SecuritySettings Empty = new SecuritySettings();
	}
}
