using System;
using System.Collections.Generic;
using System.Linq;

namespace PDF
{
	// The halves of the wrapper's classes that the PDF window (024's PDFMainWindow) and its layer
	// dialog call: each hands its arguments to the engine and turns the engine's error code into an
	// Error.

	public partial class Document
	{
		/// <summary>
		/// Removes the pages of the zero-based, inclusive ranges; the engine reports each removal
		/// through PagesRemoved.
		/// </summary>
		public unsafe void RemovePages(IEnumerable<System.Windows.Controls.PageRange> ranges)
		{
			// The last range goes first, so the numbers of the ranges before it stay valid.
			foreach (var range in ranges.OrderByDescending(r => Math.Min(r.PageFrom, r.PageTo)))
			{
				int first = Math.Min(range.PageFrom, range.PageTo);
				int count = Math.Abs(range.PageTo - range.PageFrom) + 1;
				Error.ThrowIfError(Module1.DocumentRemovePages(m_pDocument, (uint)first, (uint)count));
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The security handler that the document is encrypted with; null for a document that is
		/// not encrypted. The caller disposes it.
		/// </summary>
		public unsafe SecurityHandler LoadSecurityHandler()
		{
			CPdfSecurityHandler* handler = null;
			Error.ThrowIfError(Module1.DocumentLoadSecurityHandler(m_pDocument, &handler));
			GC.KeepAlive(this);
			if (handler == null)
				return null;
			if (Module1.SecurityHandlerIsStandard(handler))
				return new StandardSecurityHandler(this, handler);
			return new SecurityHandler(this, handler);
		}
	}

	public partial class StandardSecurityHandler
	{
		public unsafe string UserPassword
		{
			get
			{
				char* password = Module1.StandardSecurityHandlerGetUserPassword(m_pSecurityHandler);
				GC.KeepAlive(this);
				return password == null ? null : new string(password);
			}
		}

		/// <summary>
		/// The owner password.
		/// </summary>
		public unsafe string Password
		{
			get
			{
				char* password = Module1.StandardSecurityHandlerGetOwnerPassword(m_pSecurityHandler);
				GC.KeepAlive(this);
				return password == null ? null : new string(password);
			}
		}

		public unsafe bool EncryptMetaData
		{
			get
			{
				bool encrypt = Module1.StandardSecurityHandlerGetEncryptMetadata(m_pSecurityHandler);
				GC.KeepAlive(this);
				return encrypt;
			}
		}

		public unsafe CryptMethod CryptMethod
		{
			get
			{
				var method = (CryptMethod)Module1.StandardSecurityHandlerGetCryptMethod(m_pSecurityHandler);
				GC.KeepAlive(this);
				return method;
			}
		}

		/// <summary>
		/// The permission bits of the document's P entry.
		/// </summary>
		public unsafe int PdfPermissions
		{
			get
			{
				int permissions = Module1.StandardSecurityHandlerGetPermissions(m_pSecurityHandler);
				GC.KeepAlive(this);
				return permissions;
			}
		}
	}

	public partial class OptionalContent
	{
		/// <summary>
		/// Writes the changed names, lock states and initial states of the layers into the
		/// document's optional content configuration.
		/// </summary>
		public unsafe void SaveChanges()
		{
			Error.ThrowIfError(Module1.OptionalContentSaveChanges(m_pOptionalContent));
			GC.KeepAlive(mDocument);
		}
	}
}
