using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PDF
{
	/// <summary>
	/// How the document asks to be shown when it opens (its catalog's page mode): which side panel
	/// the viewer selects.
	/// </summary>
	public enum PageMode
	{
		None,
		ShowBookmarks,
		ShowThumbnails,
		FullScreen,
		ShowLayers,
		ShowAttachments,
		ShowAnnotations,
		ShowSignatures,
	}

	// The members of Document that the viewer's window and document view model call: undo and
	// redo of the engine's states, the save state, the page mode and version of the file.
	public partial class Document
	{
		public unsafe bool IsSaveInProgress
		{
			get
			{
				bool ret = m_pDocument != null && m_pDocument->IsBeingSaved() != 0;
				GC.KeepAlive(this);
				return ret;
			}
		}

		public unsafe bool CanUndo
		{
			get
			{
				bool ret = m_pDocument != null && m_pDocument->CanUndo() != 0;
				GC.KeepAlive(this);
				return ret;
			}
		}

		public unsafe bool CanRedo
		{
			get
			{
				bool ret = m_pDocument != null && m_pDocument->CanRedo() != 0;
				GC.KeepAlive(this);
				return ret;
			}
		}

		public unsafe void Undo()
		{
			Error.ThrowIfError(m_pDocument->Undo());
			GC.KeepAlive(this);
		}

		public unsafe void Redo()
		{
			Error.ThrowIfError(m_pDocument->Redo());
			GC.KeepAlive(this);
		}

		public unsafe PageMode PageMode
		{
			get
			{
				var ret = (PageMode)m_pDocument->GetPageMode();
				GC.KeepAlive(this);
				return ret;
			}
		}

		/// <summary>The PDF version of the file, as its header gives it ("1.7").</summary>
		public unsafe string Version
		{
			get
			{
				char* version = m_pDocument->GetVersion();
				GC.KeepAlive(this);
				return version == null ? null : new string(version);
			}
		}

		internal unsafe string GetInfoEntry(string key)
		{
			fixed (char* pKey = key)
			{
				char* value = m_pDocument->GetInfoEntry(pKey);
				GC.KeepAlive(this);
				return value == null ? null : new string(value);
			}
		}

		internal unsafe void SetInfoEntry(string key, string value)
		{
			fixed (char* pKey = key)
			fixed (char* pValue = value)
			{
				Error.ThrowIfError(m_pDocument->SetInfoEntry(pKey, pValue));
			}
			GC.KeepAlive(this);
		}
	}

	// The entries of the information dictionary, under the keys that the PDF format gives them.
	public partial class DocumentInfo
	{
		private static readonly char[] PhraseSeparators = { ',', ';' };

		public string GetTitle() => mDocument.GetInfoEntry("Title");

		public string GetSubject() => mDocument.GetInfoEntry("Subject");

		public string Creator => mDocument.GetInfoEntry("Creator");

		public string Producer => mDocument.GetInfoEntry("Producer");

		/// <summary>The creation date as the file holds it (a PDF date: see TryParseDate).</summary>
		public string CreationDate => mDocument.GetInfoEntry("CreationDate");

		public string ModificationDate => mDocument.GetInfoEntry("ModDate");

		public IEnumerable<string> Keywords => SplitPhrases(mDocument.GetInfoEntry("Keywords"));

		public IEnumerable<string> Authors => SplitPhrases(mDocument.GetInfoEntry("Author"));

		public void SetTitle(string title) => mDocument.SetInfoEntry("Title", title);

		public void SetSubject(string subject) => mDocument.SetInfoEntry("Subject", subject);

		public void SetKeywords(string keywords) => mDocument.SetInfoEntry("Keywords", keywords);

		public void SetAuthors(IEnumerable<string> authors) => mDocument.SetInfoEntry("Author", string.Join(";", authors));

		/// <summary>The phrases as one line, as the keywords entry holds them.</summary>
		public static string SerializePhrases(IEnumerable<string> phrases) => string.Join(", ", phrases);

		private static IEnumerable<string> SplitPhrases(string value)
		{
			if (value == null)
				return null;
			return value.Split(PhraseSeparators).Select(phrase => phrase.Trim()).Where(phrase => phrase.Length > 0).ToList();
		}

		/// <summary>
		/// Reads a PDF date, D:YYYYMMDDHHmmSSOHH'mm', where everything after the year may be left
		/// out (month and day then count as 1, the time as 0) and O is Z, + or -: its time in UTC.
		/// A date that does not follow the form throws a FormatException.
		/// </summary>
		public static DateTime TryParseDate(string date)
		{
			if (date == null)
				throw new ArgumentNullException(nameof(date));
			string s = date.StartsWith("D:", StringComparison.Ordinal) ? date.Substring(2) : date;
			int position = 0;

			int Field(int length, int fallback)
			{
				if (position >= s.Length || !char.IsDigit(s[position]))
					return fallback;
				if (position + length > s.Length || !int.TryParse(s.Substring(position, length), NumberStyles.None, CultureInfo.InvariantCulture, out int value))
					throw new FormatException($"Not a PDF date: \"{date}\"");
				position += length;
				return value;
			}

			int year = Field(4, -1);
			if (year < 0)
				throw new FormatException($"Not a PDF date: \"{date}\"");
			int month = Field(2, 1), day = Field(2, 1), hour = Field(2, 0), minute = Field(2, 0), second = Field(2, 0);
			var local = new DateTime(year, month, day, hour, minute, second, DateTimeKind.Utc);

			if (position >= s.Length || s[position] == 'Z')
				return local;
			int sign = s[position] == '+' ? 1 : s[position] == '-' ? -1 : 0;
			if (sign == 0)
				throw new FormatException($"Not a PDF date: \"{date}\"");
			position++;
			int offsetHours = Field(2, 0);
			if (position < s.Length && s[position] == '\'')
				position++;
			int offsetMinutes = Field(2, 0);
			return local - TimeSpan.FromMinutes(sign * (offsetHours * 60 + offsetMinutes));
		}
	}
}
