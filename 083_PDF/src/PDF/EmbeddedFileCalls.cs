using System;

namespace PDF
{
	// The half of FileSpecification and NameDictionary that the attachments panel calls: an
	// embedded file's description and content, and removing a document-level file.
	public partial class FileSpecification
	{
		/// <summary>The file's description (the 'Desc' key); null when it has none.</summary>
		public unsafe string? Description
		{
			get
			{
				char* res = Module1.FileSpecificationGetDescription(m_pFS);
				string? description = res != null ? new string(res) : null;
				GC.KeepAlive(this);
				return description;
			}
			set
			{
				fixed (char* pDescription = value)
				{
					Error.ThrowIfError(Module1.FileSpecificationSetDescription(m_pFS, pDescription));
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>Writes the embedded file's content to path.</summary>
		public unsafe void Extract(string path)
		{
			fixed (char* pPath = path)
			{
				Error.ThrowIfError(Module1.FileSpecificationExtract(m_pFS, pPath));
			}
			GC.KeepAlive(this);
		}
	}

	public partial class NameDictionary
	{
		public unsafe void RemoveEmbeddedFile(string name)
		{
			fixed (char* pName = name)
			{
				Error.ThrowIfError(Module1.NameDictionaryRemoveEmbeddedFile(m_pDocument, pName));
			}
			GC.KeepAlive(this);
		}

		/// <summary>Writes the changes made to the dictionary into the document; its events follow.</summary>
		public unsafe void CommitModifications()
		{
			Error.ThrowIfError(Module1.NameDictionaryCommitModifications(m_pDocument));
			GC.KeepAlive(this);
		}
	}
}
