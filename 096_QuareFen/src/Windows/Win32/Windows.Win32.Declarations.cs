// The interop types that Windows.Win32.camelcased.g.cs and its callers use, in the shape the
// CsWin32 generator gives them (the generator package is not served, so they are written here).
using System.Runtime.InteropServices;

namespace Windows.Win32
{
	/// <summary>
	/// Owns a module handle from LoadLibrary and frees it.
	/// </summary>
	internal class FreeLibrarySafeHandle : SafeHandle
	{
		internal FreeLibrarySafeHandle() : base(global::System.IntPtr.Zero, true) { }

		internal FreeLibrarySafeHandle(global::System.IntPtr preexistingHandle, bool ownsHandle = true)
			: base(global::System.IntPtr.Zero, ownsHandle) => SetHandle(preexistingHandle);

		public override bool IsInvalid => handle == global::System.IntPtr.Zero;

		protected override bool ReleaseHandle() => PInvoke.FreeLibrary((Foundation.HMODULE)handle);
	}

	/// <summary>
	/// Owns an event source handle from RegisterEventSource and deregisters it.
	/// </summary>
	internal class DeregisterEventSourceSafeHandle : SafeHandle
	{
		internal DeregisterEventSourceSafeHandle() : base(global::System.IntPtr.Zero, true) { }

		internal DeregisterEventSourceSafeHandle(global::System.IntPtr preexistingHandle, bool ownsHandle = true)
			: base(global::System.IntPtr.Zero, ownsHandle) => SetHandle(preexistingHandle);

		public override bool IsInvalid => handle == global::System.IntPtr.Zero;

		protected override bool ReleaseHandle() => PInvoke.DeregisterEventSource((Foundation.HANDLE)handle);
	}

	internal static partial class PInvoke
	{
		/// <summary>
		/// Creates an unnamed or named job object; the handle is closed with the returned SafeHandle.
		/// </summary>
		internal static unsafe Microsoft.Win32.SafeHandles.SafeFileHandle CreateJobObject(Security.SECURITY_ATTRIBUTES? lpJobAttributes, string lpName)
		{
			fixed (char* lpName_ptr = lpName)
			{
				Security.SECURITY_ATTRIBUTES attributes = lpJobAttributes ?? default;
				Foundation.HANDLE job = CreateJobObject(lpJobAttributes.HasValue ? &attributes : null, (Foundation.PCWSTR)lpName_ptr);
				return new Microsoft.Win32.SafeHandles.SafeFileHandle((global::System.IntPtr)job, ownsHandle: true);
			}
		}
	}
}

namespace Windows.Win32.Foundation
{
	internal readonly struct BOOL
	{
		internal readonly int Value;
		internal BOOL(bool value) => Value = value ? 1 : 0;
		internal BOOL(int value) => Value = value;
		public static implicit operator bool(BOOL value) => value.Value != 0;
		public static implicit operator BOOL(bool value) => new BOOL(value);
	}

	internal readonly struct BOOLEAN
	{
		internal readonly byte Value;
		internal BOOLEAN(byte value) => Value = value;
		public static implicit operator bool(BOOLEAN value) => value.Value != 0;
		public static implicit operator BOOLEAN(bool value) => new BOOLEAN(value ? (byte)1 : (byte)0);
	}

	internal readonly struct HRESULT
	{
		internal readonly int Value;
		internal HRESULT(int value) => Value = value;
		internal bool Succeeded => Value >= 0;
		internal bool Failed => Value < 0;
		public static implicit operator int(HRESULT value) => value.Value;
		public static explicit operator HRESULT(int value) => new HRESULT(value);
		/// <summary>
		/// Throws the exception that the failure code stands for; does nothing on success.
		/// </summary>
		internal HRESULT ThrowOnFailure()
		{
			Marshal.ThrowExceptionForHR(Value);
			return this;
		}
	}

	internal readonly unsafe struct HWND : global::System.IEquatable<HWND>
	{
		internal readonly void* Value;
		internal HWND(void* value) => Value = value;
		internal HWND(global::System.IntPtr value) : this(value.ToPointer()) { }
		internal static HWND Null => default;
		internal bool IsNull => Value == null;
		public static implicit operator global::System.IntPtr(HWND value) => new global::System.IntPtr(value.Value);
		public static explicit operator HWND(global::System.IntPtr value) => new HWND(value);
		public static bool operator ==(HWND left, HWND right) => left.Value == right.Value;
		public static bool operator !=(HWND left, HWND right) => !(left == right);
		public bool Equals(HWND other) => Value == other.Value;
		public override bool Equals(object obj) => obj is HWND other && Equals(other);
		public override int GetHashCode() => unchecked((int)(long)Value);
	}

	internal readonly unsafe struct HMODULE
	{
		internal readonly void* Value;
		internal HMODULE(void* value) => Value = value;
		public static implicit operator global::System.IntPtr(HMODULE value) => new global::System.IntPtr(value.Value);
		public static explicit operator HMODULE(global::System.IntPtr value) => new HMODULE(value.ToPointer());
	}

	internal readonly struct LPARAM
	{
		internal readonly nint Value;
		internal LPARAM(nint value) => Value = value;
		public static implicit operator nint(LPARAM value) => value.Value;
		public static implicit operator LPARAM(nint value) => new LPARAM(value);
	}

	internal readonly unsafe struct PCWSTR
	{
		internal readonly char* Value;
		internal PCWSTR(char* value) => Value = value;
		public static implicit operator char*(PCWSTR value) => value.Value;
		public static implicit operator PCWSTR(char* value) => new PCWSTR(value);
	}

	internal readonly unsafe struct PWSTR
	{
		internal readonly char* Value;
		internal PWSTR(char* value) => Value = value;
		public static implicit operator char*(PWSTR value) => value.Value;
		public static implicit operator PWSTR(char* value) => new PWSTR(value);
	}

	internal readonly unsafe struct PCSTR
	{
		internal readonly byte* Value;
		internal PCSTR(byte* value) => Value = value;
		public static implicit operator byte*(PCSTR value) => value.Value;
		public static implicit operator PCSTR(byte* value) => new PCSTR(value);
	}

	internal delegate nint FARPROC();

	internal enum WIN32_ERROR : uint
	{
		NO_ERROR = 0,
		ERROR_INSUFFICIENT_BUFFER = 122,
	}
}

namespace Windows.Win32.Security
{
	internal unsafe struct SECURITY_ATTRIBUTES
	{
		internal uint nLength;
		internal void* lpSecurityDescriptor;
		internal Foundation.BOOL bInheritHandle;
	}
}

namespace Windows.Win32.Security.Authentication.Identity
{
	internal enum EXTENDED_NAME_FORMAT
	{
		NameDisplay = 3,
	}
}

namespace Windows.Win32.System.EventLog
{
	internal enum REPORT_EVENT_TYPE : ushort
	{
		EVENTLOG_ERROR_TYPE = 0x0001,
		EVENTLOG_WARNING_TYPE = 0x0002,
		EVENTLOG_INFORMATION_TYPE = 0x0004,
	}
}

namespace Windows.Win32.System.Com
{
	[global::System.Flags]
	internal enum REGCLS
	{
		REGCLS_SINGLEUSE = 0,
		REGCLS_MULTIPLEUSE = 1,
		REGCLS_MULTI_SEPARATE = 2,
		REGCLS_SUSPENDED = 4,
		REGCLS_SURROGATE = 8,
	}
}

namespace Windows.Win32.System.JobObjects
{
	internal enum JOBOBJECTINFOCLASS
	{
		JobObjectExtendedLimitInformation = 9,
	}

	[global::System.Flags]
	internal enum JOB_OBJECT_LIMIT : uint
	{
		JOB_OBJECT_LIMIT_KILL_ON_JOB_CLOSE = 0x00002000,
	}

	internal struct JOBOBJECT_BASIC_LIMIT_INFORMATION
	{
		internal long PerProcessUserTimeLimit;
		internal long PerJobUserTimeLimit;
		internal JOB_OBJECT_LIMIT LimitFlags;
		internal nuint MinimumWorkingSetSize;
		internal nuint MaximumWorkingSetSize;
		internal uint ActiveProcessLimit;
		internal nuint Affinity;
		internal uint PriorityClass;
		internal uint SchedulingClass;
	}

	internal struct IO_COUNTERS
	{
		internal ulong ReadOperationCount;
		internal ulong WriteOperationCount;
		internal ulong OtherOperationCount;
		internal ulong ReadTransferCount;
		internal ulong WriteTransferCount;
		internal ulong OtherTransferCount;
	}

	internal struct JOBOBJECT_EXTENDED_LIMIT_INFORMATION
	{
		internal JOBOBJECT_BASIC_LIMIT_INFORMATION BasicLimitInformation;
		internal IO_COUNTERS IoInfo;
		internal nuint ProcessMemoryLimit;
		internal nuint JobMemoryLimit;
		internal nuint PeakProcessMemoryUsed;
		internal nuint PeakJobMemoryUsed;
	}
}

namespace Windows.Win32.Graphics.Dwm
{
	internal enum DWMWINDOWATTRIBUTE
	{
		DWMWA_CLOAKED = 14,
	}
}

namespace Windows.Win32.UI.WindowsAndMessaging
{
	[UnmanagedFunctionPointer(CallingConvention.Winapi)]
	internal delegate Foundation.BOOL WNDENUMPROC(Foundation.HWND param0, Foundation.LPARAM param1);

	internal enum SYSTEM_METRICS_INDEX
	{
		SM_CXSCREEN = 0,
		SM_CYSCREEN = 1,
	}

	internal enum SHOW_WINDOW_CMD
	{
		SW_RESTORE = 9,
	}

	internal enum GET_WINDOW_CMD : uint
	{
		GW_OWNER = 4,
	}
}

namespace Windows.Win32.UI.Input.KeyboardAndMouse
{
	internal struct LASTINPUTINFO
	{
		internal uint cbSize;
		internal uint dwTime;
	}
}
