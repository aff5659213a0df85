using System;

namespace PDF
{
	// The half of NameDictionary that the editor's attachments panel embeds a document-level file
	// with: a file specification, under its name, among the EmbeddedFiles names.
	public partial class NameDictionary
	{
		public unsafe void AddEmbeddedFile(string name, FileSpecification fileSpecification)
		{
			fixed (char* pName = name)
			{
				Error.ThrowIfError(Module1.NameDictionaryAddEmbeddedFile(m_pDocument, pName, fileSpecification.PdfFileSpecification()));
			}
			GC.KeepAlive(this);
			GC.KeepAlive(fileSpecification);
		}
	}
}
