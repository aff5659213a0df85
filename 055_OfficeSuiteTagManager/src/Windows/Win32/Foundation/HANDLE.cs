using System;
using System.Diagnostics;

namespace Windows.Win32.Foundation;

/// <summary>
///  Represents a wrapper class for a handle resource.
/// </summary>
/// <remarks>
///  This type is unsafe because it is difficult to enforce lifetimes across calls to native functions.
///  Take care when writing signatures that use this type. Wherever possible, convert it to a more
///  specific type before surfacing it publicly.
/// </remarks>
[DebuggerDisplay("{Value}")]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
internal readonly unsafe struct HANDLE
	: IEquatable<HANDLE>
{
	/// <summary>
	///  The value of the handle.
	/// </summary>
	internal readonly void* Value;

	/// <summary>
	///  Creates a <see cref="HANDLE"/>.
	/// </summary>
	internal HANDLE(void* value) => this.Value = value;

	/// <summary>
	///  Constructs a <see cref="HANDLE"/>.
	/// </summary>
	internal HANDLE(global::System.IntPtr value)
		: this(value.ToPointer()) { }

	/// <summary>
	///  A <see langword="null"/> <see cref="HANDLE"/>.
	/// </summary>
	internal static HANDLE Null => default;

	/// <summary>
	///  <see langword="true"/> if the <see cref="Value"/> is <see langword="null"/>.
	/// </summary>
	internal bool IsNull => (nuint)this.Value == 0;

	/// <summary>
	/// Converts without a copy or check, so the pointer outlives nothing the handle owned.
	/// </summary>
	public static implicit operator void*(HANDLE value) => value.Value;

	public static explicit operator HANDLE(void* value) => new HANDLE(value);

	/// <summary>
	/// Equality is by raw pointer value only, so two handles to the same object opened separately
	/// compare unequal.
	/// </summary>
	public static bool operator ==(HANDLE left, HANDLE right) => left.Value == right.Value;

	public static bool operator !=(HANDLE left, HANDLE right) => !(left == right);

	public bool Equals(HANDLE other) => this.Value == other.Value;

	public override bool Equals(object? obj) => obj is HANDLE other && this.Equals(other);

	/// <summary>
	/// Truncates the pointer to 32 bits, so distinct handles can share a hash code.
	/// </summary>
	public override int GetHashCode() => (int)this.Value;

	/// <summary>
	/// Formats as lowercase hex with a "0x" prefix, e.g. a value of 255 prints as "0xff".
	/// </summary>
	public override string ToString() => $"0x{(nuint)this.Value:x}";

	public static implicit operator global::System.IntPtr(HANDLE value) => new global::System.IntPtr(value.Value);

	public static explicit operator HANDLE(global::System.IntPtr value) => new HANDLE(value.ToPointer());

	/// <summary>
	/// Reinterprets the integer as a pointer with no range or validity check.
	/// </summary>
	public static explicit operator HANDLE(nuint value) => new HANDLE((void*)value);
}
