/*
 * Wraps a raw pointer in its own type so it cannot be passed where other pointers are expected.
 * Equality, hashing and formatting all use only the address, never the data it points to, and
 * conversions move it to and from void*, nint and nuint.
 */
namespace Windows.Win32.Security
{
	[global::System.Diagnostics.DebuggerDisplayAttribute("{Value}")]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
	internal readonly struct PSID : global::System.IEquatable<PSID>
	{
		internal readonly unsafe void* Value;
		internal unsafe PSID(void* value)
		{
			Value = value;
		}

		internal unsafe PSID(nint value)
			: this((void*)value)
		{
		}

		internal static PSID Null => default;

		/// <summary>
		/// Only the zero address counts as null.
		/// </summary>
		internal unsafe bool IsNull => (nuint)(nint)Value == 0u;

		public static unsafe implicit operator void*(PSID value) => value.Value;

		public static unsafe explicit operator PSID(void* value) => new PSID(value);

		public static unsafe bool operator ==(PSID left, PSID right) => (nint)left.Value == (nint)right.Value;

		public static bool operator !=(PSID left, PSID right) => !(left == right);

		public unsafe bool Equals(PSID other) => (nint)Value == (nint)other.Value;

		public override bool Equals(object obj)
		{
			if (obj is PSID other)
			{
				return Equals(other);
			}
			return false;
		}

		/// <summary>
		/// In a 64-bit process this keeps only the low 32 bits of the address, so different
		/// pointers can share a hash.
		/// </summary>
		public override unsafe int GetHashCode() => (int)Value;

		/// <summary>
		/// Prints lowercase hex, so address 4096 gives "0x1000".
		/// </summary>
		public override unsafe string ToString() => $"0x{(nuint)Value:x}";

		public static unsafe implicit operator nint(PSID value) => new global::System.IntPtr(value.Value);

		public static unsafe explicit operator PSID(nint value) => new PSID(((global::System.IntPtr)value).ToPointer());

		public static unsafe explicit operator PSID(nuint value) => new PSID(((global::System.UIntPtr)value).ToPointer());
	}
}
