using System;
using System.Collections.Generic;

namespace PDF
{
	/// <summary>
	/// A document's name dictionary, over the engine's document.
	/// </summary>
	public partial class NameDictionary
	{
		protected unsafe CPdfDocument* m_pDocument;

		internal unsafe NameDictionary(CPdfDocument* document)
		{
			m_pDocument = document;
		}

		/// <summary>Raised when a name was added to one of the dictionary's categories.</summary>
		public event EventHandler<NameDictionaryEventArgs> ItemInserted;

		/// <summary>Raised when a name was removed from one of the dictionary's categories.</summary>
		public event EventHandler<NameDictionaryEventArgs> ItemRemoved;

		/// <summary>Raised when the value of a name changed.</summary>
		public event EventHandler<NameDictionaryEventArgs> ItemModified;

		/// <summary>
		/// The document's embedded files (the EmbeddedFiles names), by name.
		/// </summary>
		public unsafe IReadOnlyDictionary<string, FileSpecification> GetEmbeddedFiles()
		{
			var files = new Dictionary<string, FileSpecification>();
			uint count = Module1.NameDictionaryGetEmbeddedFilesCount(m_pDocument);
			for (uint i = 0; i < count; i++)
			{
				char* name = null;
				CPdfFileSpecification* file = null;
				Error.ThrowIfError(Module1.NameDictionaryGetEmbeddedFileAt(m_pDocument, i, &name, &file));
				files[new string(name)] = FileSpecification.Create(m_pDocument, file);
			}
			GC.KeepAlive(this);
			return files;
		}

		/// <summary>
		/// The embedded file of that name; null when there is none.
		/// </summary>
		public unsafe FileSpecification GetEmbeddedFile(string name)
		{
			CPdfFileSpecification* file = null;
			fixed (char* pName = name)
				Error.ThrowIfError(Module1.NameDictionaryGetEmbeddedFile(m_pDocument, pName, &file));
			GC.KeepAlive(this);
			return file != null ? FileSpecification.Create(m_pDocument, file) : null;
		}
	}
}
