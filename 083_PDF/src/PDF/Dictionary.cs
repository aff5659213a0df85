using System;
using System.Runtime.InteropServices;

namespace PDF
{
	/// <summary>
	/// A PDF dictionary object, over the engine's dictionary. Keys and names are passed to the
	/// engine as ANSI strings, as the array's names are.
	/// </summary>
	public partial class Dictionary : IDisposable
	{
		protected unsafe CPdfDictionary* m_pDictionary;

		/// <summary>
		/// Creates a new, empty dictionary.
		/// </summary>
		public unsafe Dictionary()
		{
			m_pDictionary = UnsafeNativeMethods.CreatePdfDictionary();
		}

		internal unsafe Dictionary(CPdfDictionary* dictionary)
		{
			m_pDictionary = dictionary;
		}

		~Dictionary()
		{
			ReleaseNativeDictionary();
		}

		internal unsafe CPdfDictionary* PdfDictionary()
		{
			return m_pDictionary;
		}

		/// <summary>
		/// The number of entries.
		/// </summary>
		public unsafe int Size => (int)UnsafeNativeMethods.GetPdfDictionarySize(m_pDictionary);

		public unsafe void SetValue(string key, int value) => Set(key, k => UnsafeNativeMethods.SetPdfDictionaryValue(m_pDictionary, k, value));

		public unsafe void SetValue(string key, double value) => Set(key, k => UnsafeNativeMethods.SetPdfDictionaryValue(m_pDictionary, k, value));

		public unsafe void SetValue(string key, ObjectId value) => Set(key, k => UnsafeNativeMethods.SetPdfDictionaryValue(m_pDictionary, k, value.mObject, value.mGeneration));

		public unsafe void SetValue(string key, Array value) => Set(key, k => UnsafeNativeMethods.SetPdfDictionaryValue(m_pDictionary, k, value.PdfArray()));

		public unsafe void SetValue(string key, Dictionary value) => Set(key, k => UnsafeNativeMethods.SetPdfDictionaryValue(m_pDictionary, k, value.PdfDictionary()));

		/// <summary>
		/// Sets the entry to a name object (/value).
		/// </summary>
		public unsafe void SetNameValue(string key, string value)
		{
			IntPtr name = Marshal.StringToHGlobalAnsi(value);
			try
			{
				Set(key, k => UnsafeNativeMethods.SetPdfDictionaryName(m_pDictionary, k, (sbyte*)name.ToPointer()));
			}
			finally
			{
				Marshal.FreeHGlobal(name);
			}
		}

		/// <summary>
		/// Sets the entry to a text string.
		/// </summary>
		public unsafe void SetStringValue(string key, string value)
		{
			fixed (char* text = value)
			{
				char* pText = text;
				Set(key, k => UnsafeNativeMethods.SetPdfDictionaryString(m_pDictionary, k, pText));
			}
		}

		private unsafe delegate int SetEntry(sbyte* key);

		private unsafe void Set(string key, SetEntry set)
		{
			IntPtr k = Marshal.StringToHGlobalAnsi(key);
			int errorCode = set((sbyte*)k.ToPointer());
			Marshal.FreeHGlobal(k);
			Error.ThrowIfError(errorCode);
			GC.KeepAlive(this);
		}

		private unsafe void ReleaseNativeDictionary()
		{
			if (m_pDictionary != null)
			{
				UnsafeNativeMethods.ReleasePdfDictionary(m_pDictionary);
				m_pDictionary = null;
			}
		}

		public void Dispose()
		{
			ReleaseNativeDictionary();
			GC.SuppressFinalize(this);
		}
	}
}
