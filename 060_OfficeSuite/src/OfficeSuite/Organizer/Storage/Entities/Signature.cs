/*
 * Defines a signature record with a name, flag type and content whose properties track partial
 * loading and changes: each getter runs VerifyPartialRead for its own column, and each setter
 * marks that column in modificationBits for the data layer.
 */
using System;

namespace OfficeSuite.Organizer.Storage.Entities
{
	using OfficeSuite.Organizer.Storage.Enums;
	
	public class Signature : Organizer.Data.DataItem, Organizer.Data.ICacheItem
	{
		private string name;
		
		private SignatureFlags type;
		
		private string content;

		/// <summary>
		/// Fills the fields directly, so no modification bits are set and the setter checks are
		/// skipped.
		/// </summary>
		internal Signature(string name, SignatureFlags type, string content)
		{
			this.name = name;
			this.type = type;
			this.content = content;
		}
		
		public Signature()
		{
		}

		public string Name
		{
			get
			{
				VerifyPartialRead((ulong)SignatureColumn.Name);
				return (name);
			}

			set
			{
				OnBeforeSetterInvoked();

				const UInt64 propertyBits = (ulong)SignatureColumn.Name;
				bool isLoaded = IsPropertyLoaded(propertyBits);
				// A column is marked modified when the value differs or was never loaded; for
				// example a loaded Name of "A" set to "A" changes nothing, while an unloaded Name
				// set to "A" is marked and has its partial-read flag cleared.
				if (value != name || !isLoaded)
				{
					modificationBits |= propertyBits;
					name = value;
					if (!isLoaded)
						ClearPartialReadFlag(propertyBits);
				}
			}
		}

		public SignatureFlags Type
		{
			get
			{
				VerifyPartialRead((ulong)SignatureColumn.Type);
				return (type);
			}

			set
			{
				OnBeforeSetterInvoked();

				const UInt64 propertyBits = (ulong)SignatureColumn.Type;
				bool isLoaded = IsPropertyLoaded(propertyBits);
				if (value != type || !isLoaded)
				{
					modificationBits |= propertyBits;
					type = value;
					if (!isLoaded)
						ClearPartialReadFlag(propertyBits);
				}
			}
		}

		public string Content
		{
			get
			{
				VerifyPartialRead((ulong)SignatureColumn.Content);
				return (content);
			}

			set
			{
				OnBeforeSetterInvoked();

				const UInt64 propertyBits = (ulong)SignatureColumn.Content;
				bool isLoaded = IsPropertyLoaded(propertyBits);
				if (value != content || !isLoaded)
				{
					modificationBits |= propertyBits;
					content = value;
					if (!isLoaded)
						ClearPartialReadFlag(propertyBits);
				}
			}
		}
	}
}
