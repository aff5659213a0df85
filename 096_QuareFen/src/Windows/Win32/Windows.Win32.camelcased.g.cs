namespace Windows.Win32
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
	internal static partial class PInvoke
	{
		internal const uint LOCALE_IPAPERSIZE = 4106u;

		internal const uint DWM_CLOAKED_APP = 1u;

		/// <inheritdoc href="https://learn.microsoft.com/windows/win32/api/winevt/nf-winevt-deregistereventsource">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("ADVAPI32.dll", EntryPoint = "DeregisterEventSource", SetLastError = true, ExactSpelling = true)]
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static extern global::Windows.Win32.Foundation.BOOL DeregisterEventSource(global::Windows.Win32.Foundation.HANDLE hEventLog);

		/// <inheritdoc href="https://docs.microsoft.com/windows/desktop/api/winbase/nf-winbase-registereventsourcew">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("ADVAPI32.dll", EntryPoint = "RegisterEventSourceW", SetLastError = true, ExactSpelling = true)]
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static extern global::Windows.Win32.Foundation.HANDLE RegisterEventSource(global::Windows.Win32.Foundation.PCWSTR lpUNCServerName, global::Windows.Win32.Foundation.PCWSTR lpSourceName);

		/// <inheritdoc href="https://learn.microsoft.com/windows/win32/api/securitybaseapi/nf-securitybaseapi-freesid">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("ADVAPI32.dll", EntryPoint = "FreeSid", ExactSpelling = true)]
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.1.2600")]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static unsafe extern void* FreeSid(global::Windows.Win32.Security.PSID pSid);

		/// <inheritdoc href="https://learn.microsoft.com/windows/win32/api/winbase/nf-winbase-reporteventw">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("ADVAPI32.dll", EntryPoint = "ReportEventW", SetLastError = true, ExactSpelling = true)]
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static unsafe extern global::Windows.Win32.Foundation.BOOL ReportEvent(global::Windows.Win32.Foundation.HANDLE hEventLog, global::Windows.Win32.System.EventLog.REPORT_EVENT_TYPE wType, ushort wCategory, uint dwEventID, global::Windows.Win32.Security.PSID lpUserSid, ushort wNumStrings, uint dwDataSize, [global::System.Runtime.InteropServices.Optional] global::Windows.Win32.Foundation.PCWSTR* lpStrings, [global::System.Runtime.InteropServices.Optional] void* lpRawData);

		/// <inheritdoc href="https://learn.microsoft.com/windows/win32/api/winnls/nf-winnls-getlocaleinfoex">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("KERNEL32.dll", EntryPoint = "GetLocaleInfoEx", SetLastError = true, ExactSpelling = true)]
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows6.0.6000")]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static extern int GetLocaleInfoEx(global::Windows.Win32.Foundation.PCWSTR lpLocaleName, uint LCType, global::Windows.Win32.Foundation.PWSTR lpLCData, int cchData);

		/// <inheritdoc href="https://learn.microsoft.com/windows/win32/api/libloaderapi/nf-libloaderapi-freelibrary">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("KERNEL32.dll", EntryPoint = "FreeLibrary", SetLastError = true, ExactSpelling = true)]
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.1.2600")]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static extern global::Windows.Win32.Foundation.BOOL FreeLibrary(global::Windows.Win32.Foundation.HMODULE hLibModule);

		/// <inheritdoc href="https://learn.microsoft.com/windows/win32/api/libloaderapi/nf-libloaderapi-loadlibraryw">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("KERNEL32.dll", EntryPoint = "LoadLibraryW", SetLastError = true, ExactSpelling = true)]
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.1.2600")]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static extern global::Windows.Win32.Foundation.HMODULE LoadLibrary(global::Windows.Win32.Foundation.PCWSTR lpLibFileName);

		/// <inheritdoc href="https://learn.microsoft.com/windows/win32/api/libloaderapi/nf-libloaderapi-getprocaddress">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("KERNEL32.dll", EntryPoint = "GetProcAddress", SetLastError = true, ExactSpelling = true)]
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.1.2600")]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static extern global::Windows.Win32.Foundation.FARPROC GetProcAddress(global::Windows.Win32.Foundation.HMODULE hModule, global::Windows.Win32.Foundation.PCSTR lpProcName);

		/// <inheritdoc href="https://learn.microsoft.com/windows/win32/api/handleapi/nf-handleapi-closehandle">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("KERNEL32.dll", EntryPoint = "CloseHandle", SetLastError = true, ExactSpelling = true)]
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static extern global::Windows.Win32.Foundation.BOOL CloseHandle(global::Windows.Win32.Foundation.HANDLE hObject);

		/// <inheritdoc href="https://learn.microsoft.com/windows/win32/api/processthreadsapi/nf-processthreadsapi-getcurrentprocessid">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("KERNEL32.dll", EntryPoint = "GetCurrentProcessId", ExactSpelling = true)]
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.1.2600")]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static extern uint GetCurrentProcessId();

		/// <inheritdoc href="https://learn.microsoft.com/windows/win32/api/appmodel/nf-appmodel-getcurrentpackagefamilyname">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("KERNEL32.dll", EntryPoint = "GetCurrentPackageFamilyName", ExactSpelling = true)]
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows8.0")]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static unsafe extern global::Windows.Win32.Foundation.WIN32_ERROR GetCurrentPackageFamilyName(uint* packageFamilyNameLength, global::Windows.Win32.Foundation.PWSTR packageFamilyName);

		/// <inheritdoc href="https://learn.microsoft.com/windows/win32/api/jobapi2/nf-jobapi2-createjobobjectw">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("KERNEL32.dll", EntryPoint = "CreateJobObjectW", SetLastError = true, ExactSpelling = true)]
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.1.2600")]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static unsafe extern global::Windows.Win32.Foundation.HANDLE CreateJobObject([global::System.Runtime.InteropServices.Optional] global::Windows.Win32.Security.SECURITY_ATTRIBUTES* lpJobAttributes, global::Windows.Win32.Foundation.PCWSTR lpName);

		/// <inheritdoc href="https://learn.microsoft.com/windows/win32/api/jobapi2/nf-jobapi2-setinformationjobobject">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("KERNEL32.dll", EntryPoint = "SetInformationJobObject", SetLastError = true, ExactSpelling = true)]
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.1.2600")]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static unsafe extern global::Windows.Win32.Foundation.BOOL SetInformationJobObject(global::Windows.Win32.Foundation.HANDLE hJob, global::Windows.Win32.System.JobObjects.JOBOBJECTINFOCLASS JobObjectInformationClass, void* lpJobObjectInformation, uint cbJobObjectInformationLength);

		/// <inheritdoc href="https://learn.microsoft.com/windows/win32/api/jobapi2/nf-jobapi2-assignprocesstojobobject">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("KERNEL32.dll", EntryPoint = "AssignProcessToJobObject", SetLastError = true, ExactSpelling = true)]
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.1.2600")]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static extern global::Windows.Win32.Foundation.BOOL AssignProcessToJobObject(global::Windows.Win32.Foundation.HANDLE hJob, global::Windows.Win32.Foundation.HANDLE hProcess);

		/// <inheritdoc href="https://learn.microsoft.com/windows/win32/api/combaseapi/nf-combaseapi-cocreateinstance">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("OLE32.dll", EntryPoint = "CoCreateInstance", ExactSpelling = true)]
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static unsafe extern global::Windows.Win32.Foundation.HRESULT CoCreateInstance(global::System.Guid* rclsid, [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pUnkOuter, global::Windows.Win32.System.Com.CLSCTX dwClsContext, global::System.Guid* riid, [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.IUnknown)] out object ppv);

		/// <inheritdoc href="https://learn.microsoft.com/windows/win32/api/secext/nf-secext-getusernameexw">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("SECUR32.dll", EntryPoint = "GetUserNameExW", SetLastError = true, ExactSpelling = true)]
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static unsafe extern global::Windows.Win32.Foundation.BOOLEAN GetUserNameEx(global::Windows.Win32.Security.Authentication.Identity.EXTENDED_NAME_FORMAT NameFormat, global::Windows.Win32.Foundation.PWSTR lpNameBuffer, uint* nSize);

		/// <inheritdoc href="https://learn.microsoft.com/windows/win32/api/winuser/nf-winuser-enumwindows">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("USER32.dll", EntryPoint = "EnumWindows", SetLastError = true, ExactSpelling = true)]
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static extern global::Windows.Win32.Foundation.BOOL EnumWindows([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.FunctionPtr)] global::Windows.Win32.UI.WindowsAndMessaging.WNDENUMPROC lpEnumFunc, global::Windows.Win32.Foundation.LPARAM lParam);

		/// <inheritdoc href="https://learn.microsoft.com/windows/win32/api/winuser/nf-winuser-getwindow">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("USER32.dll", EntryPoint = "GetWindow", SetLastError = true, ExactSpelling = true)]
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static extern global::Windows.Win32.Foundation.HWND GetWindow(global::Windows.Win32.Foundation.HWND hWnd, global::Windows.Win32.UI.WindowsAndMessaging.GET_WINDOW_CMD uCmd);

		/// <inheritdoc href="https://learn.microsoft.com/windows/win32/api/winuser/nf-winuser-getwindowthreadprocessid">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("USER32.dll", EntryPoint = "GetWindowThreadProcessId", ExactSpelling = true)]
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static unsafe extern uint GetWindowThreadProcessId(global::Windows.Win32.Foundation.HWND hWnd, [global::System.Runtime.InteropServices.Optional] uint* lpdwProcessId);

		/// <inheritdoc href="https://learn.microsoft.com/windows/win32/api/winuser/nf-winuser-isiconic">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("USER32.dll", EntryPoint = "IsIconic", ExactSpelling = true)]
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static extern global::Windows.Win32.Foundation.BOOL IsIconic(global::Windows.Win32.Foundation.HWND hWnd);

		/// <inheritdoc href="https://learn.microsoft.com/windows/win32/api/winuser/nf-winuser-iswindowvisible">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("USER32.dll", EntryPoint = "IsWindowVisible", ExactSpelling = true)]
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static extern global::Windows.Win32.Foundation.BOOL IsWindowVisible(global::Windows.Win32.Foundation.HWND hWnd);

		/// <inheritdoc href="https://learn.microsoft.com/windows/win32/api/winuser/nf-winuser-setforegroundwindow">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("USER32.dll", EntryPoint = "SetForegroundWindow", ExactSpelling = true)]
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static extern global::Windows.Win32.Foundation.BOOL SetForegroundWindow(global::Windows.Win32.Foundation.HWND hWnd);

		/// <inheritdoc href="https://learn.microsoft.com/windows/win32/api/winuser/nf-winuser-showwindow">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("USER32.dll", EntryPoint = "ShowWindow", ExactSpelling = true)]
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static extern global::Windows.Win32.Foundation.BOOL ShowWindow(global::Windows.Win32.Foundation.HWND hWnd, global::Windows.Win32.UI.WindowsAndMessaging.SHOW_WINDOW_CMD nCmdShow);

		/// <inheritdoc href="https://learn.microsoft.com/windows/win32/api/winuser/nf-winuser-getdpiforsystem">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("USER32.dll", EntryPoint = "GetDpiForSystem", ExactSpelling = true)]
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows10.0.14393")]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static extern uint GetDpiForSystem();

		/// <inheritdoc href="https://learn.microsoft.com/windows/win32/api/winuser/nf-winuser-getsystemmetrics">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("USER32.dll", EntryPoint = "GetSystemMetrics", ExactSpelling = true)]
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static extern int GetSystemMetrics(global::Windows.Win32.UI.WindowsAndMessaging.SYSTEM_METRICS_INDEX nIndex);

		/// <inheritdoc href="https://learn.microsoft.com/windows/win32/api/winuser/nf-winuser-getlastinputinfo">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("USER32.dll", EntryPoint = "GetLastInputInfo", ExactSpelling = true)]
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static unsafe extern global::Windows.Win32.Foundation.BOOL GetLastInputInfo(global::Windows.Win32.UI.Input.KeyboardAndMouse.LASTINPUTINFO* plii);

		/// <inheritdoc href="https://learn.microsoft.com/windows/win32/api/dwmapi/nf-dwmapi-dwmgetwindowattribute">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("dwmapi.dll", EntryPoint = "DwmGetWindowAttribute", ExactSpelling = true)]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static unsafe extern global::Windows.Win32.Foundation.HRESULT DwmGetWindowAttributeNative(global::Windows.Win32.Foundation.HWND hwnd, [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U4)] global::Windows.Win32.Graphics.Dwm.DWMWINDOWATTRIBUTE dwAttribute, void* pvAttribute, uint cbAttribute);

		/// <inheritdoc href="https://learn.microsoft.com/windows/win32/api/combaseapi/nf-combaseapi-coregisterclassobject">Learn more about this API from docs.microsoft.com</inheritdoc>
		[global::System.Runtime.InteropServices.DllImportAttribute("OLE32.dll", EntryPoint = "CoRegisterClassObject", ExactSpelling = true)]
		[global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
		internal static unsafe extern global::Windows.Win32.Foundation.HRESULT CoRegisterClassObjectNative(global::System.Guid* rclsid, [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pUnk, global::Windows.Win32.System.Com.CLSCTX dwClsContext, [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.U4)] global::Windows.Win32.System.Com.REGCLS flags, uint* lpdwRegister);

		/// <inheritdoc cref="DeregisterEventSource(HANDLE)"/>
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
		[global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
		internal static global::Windows.Win32.Foundation.BOOL DeregisterEventSource(global::System.Runtime.InteropServices.SafeHandle hEventLog)
		{
			bool hEventLog_gen_AddRef = false;
			try
			{
				global::Windows.Win32.Foundation.HANDLE hEventLog_gen;
				if (hEventLog != null)
				{
					hEventLog.DangerousAddRef(ref hEventLog_gen_AddRef);
					hEventLog_gen = (global::Windows.Win32.Foundation.HANDLE)hEventLog.DangerousGetHandle();
				}
				else
				{
					throw new global::System.ArgumentNullException(nameof(hEventLog));
				}
				return DeregisterEventSource(hEventLog_gen);
			}
			finally
			{
				if (hEventLog_gen_AddRef)
				{
					hEventLog.DangerousRelease();
				}
			}
		}

		/// <inheritdoc cref="RegisterEventSource(PCWSTR, PCWSTR)"/>
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
		[global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
		internal static unsafe DeregisterEventSourceSafeHandle RegisterEventSource(string lpUNCServerName, string lpSourceName)
		{
			fixed (char* lpSourceName_ptr = lpSourceName)
			{
				fixed (char* lpUNCServerName_ptr = lpUNCServerName)
				{
					return new DeregisterEventSourceSafeHandle((nint)RegisterEventSource((global::Windows.Win32.Foundation.PCWSTR)lpUNCServerName_ptr, (global::Windows.Win32.Foundation.PCWSTR)lpSourceName_ptr), ownsHandle: true);
				}
			}
		}

		/// <inheritdoc cref="ReportEvent(HANDLE, REPORT_EVENT_TYPE, ushort, uint, PSID, ushort, uint, PCWSTR*, void*)"/>
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
		internal static unsafe global::Windows.Win32.Foundation.BOOL ReportEvent(global::System.Runtime.InteropServices.SafeHandle hEventLog, global::Windows.Win32.System.EventLog.REPORT_EVENT_TYPE wType, ushort wCategory, uint dwEventID, global::System.Runtime.InteropServices.SafeHandle lpUserSid, uint dwDataSize, global::System.ReadOnlySpan<string> lpStrings, void* lpRawData)
		{
			bool hEventLog_gen_AddRef = false;
			bool lpUserSid_gen_AddRef = false;
			global::System.Runtime.InteropServices.GCHandle[] lpStrings_gen_pinnedPointerHandle = global::System.Buffers.ArrayPool<global::System.Runtime.InteropServices.GCHandle>.Shared.Rent(lpStrings.Length);
			global::Windows.Win32.Foundation.PCWSTR[] lpStrings_gen_arrayFromPool = global::System.Buffers.ArrayPool<global::Windows.Win32.Foundation.PCWSTR>.Shared.Rent(lpStrings.Length);
			for (int i = 0; i < lpStrings.Length; i++)
			{
				lpStrings_gen_pinnedPointerHandle[i] = global::System.Runtime.InteropServices.GCHandle.Alloc(lpStrings[i], global::System.Runtime.InteropServices.GCHandleType.Pinned);
				lpStrings_gen_arrayFromPool[i] = (global::Windows.Win32.Foundation.PCWSTR)(char*)lpStrings_gen_pinnedPointerHandle[i].AddrOfPinnedObject();
			}
			try
			{
				fixed (global::Windows.Win32.Foundation.PCWSTR* lpStrings_gen_ptrToArrayFromPool = lpStrings_gen_arrayFromPool)
				{
					global::Windows.Win32.Foundation.HANDLE hEventLog_gen;
					if (hEventLog != null)
					{
						hEventLog.DangerousAddRef(ref hEventLog_gen_AddRef);
						hEventLog_gen = (global::Windows.Win32.Foundation.HANDLE)hEventLog.DangerousGetHandle();
					}
					else
					{
						throw new global::System.ArgumentNullException(nameof(hEventLog));
					}
					global::Windows.Win32.Security.PSID lpUserSid_gen;
					if (lpUserSid != null)
					{
						lpUserSid.DangerousAddRef(ref lpUserSid_gen_AddRef);
						lpUserSid_gen = (global::Windows.Win32.Security.PSID)lpUserSid.DangerousGetHandle();
					}
					else
					{
						lpUserSid_gen = (global::Windows.Win32.Security.PSID)new global::System.IntPtr(0L);
					}
					return ReportEvent(hEventLog_gen, wType, wCategory, dwEventID, lpUserSid_gen, (ushort)lpStrings.Length, dwDataSize, lpStrings_gen_ptrToArrayFromPool, lpRawData);
				}
			}
			finally
			{
				if (hEventLog_gen_AddRef)
				{
					hEventLog.DangerousRelease();
				}
				if (lpUserSid_gen_AddRef)
				{
					lpUserSid.DangerousRelease();
				}
				for (int i = 0; i < lpStrings.Length; i++)
				{
					lpStrings_gen_pinnedPointerHandle[i].Free();
				}
				global::System.Buffers.ArrayPool<global::System.Runtime.InteropServices.GCHandle>.Shared.Return(lpStrings_gen_pinnedPointerHandle, clearArray: false);
				global::System.Buffers.ArrayPool<global::Windows.Win32.Foundation.PCWSTR>.Shared.Return(lpStrings_gen_arrayFromPool, clearArray: false);
			}
		}

		/// <inheritdoc cref="DwmGetWindowAttributeNative(HWND, DWMWINDOWATTRIBUTE, void*, uint)"/>
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows6.0.6000")]
		internal static unsafe global::Windows.Win32.Foundation.HRESULT DwmGetWindowAttribute(global::Windows.Win32.Foundation.HWND hwnd, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U4)] global::Windows.Win32.Graphics.Dwm.DWMWINDOWATTRIBUTE dwAttribute, void* pvAttribute, uint cbAttribute) => DwmGetWindowAttributeNative(hwnd, dwAttribute, pvAttribute, cbAttribute);

		/// <inheritdoc cref="GetLocaleInfoEx(PCWSTR, uint, PWSTR, int)"/>
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows6.0.6000")]
		internal static unsafe int GetLocaleInfoEx(string lpLocaleName, uint LCType, global::System.Span<char> lpLCData)
		{
			fixed (char* lpLCData_ptr = &lpLCData.GetPinnableReference())
			{
				fixed (char* lpLocaleName_ptr = lpLocaleName)
				{
					return GetLocaleInfoEx((global::Windows.Win32.Foundation.PCWSTR)lpLocaleName_ptr, LCType, (global::Windows.Win32.Foundation.PWSTR)lpLCData_ptr, lpLCData.Length);
				}
			}
		}

		/// <inheritdoc cref="LoadLibrary(PCWSTR)"/>
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.1.2600")]
		[global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
		internal static unsafe FreeLibrarySafeHandle LoadLibrary(string lpLibFileName)
		{
			fixed (char* lpLibFileName_ptr = lpLibFileName)
			{
				return new FreeLibrarySafeHandle((nint)LoadLibrary((global::Windows.Win32.Foundation.PCWSTR)lpLibFileName_ptr), ownsHandle: true);
			}
		}

		/// <inheritdoc cref="GetCurrentPackageFamilyName(uint*, PWSTR)"/>
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows8.0")]
		[global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
		internal static unsafe global::Windows.Win32.Foundation.WIN32_ERROR GetCurrentPackageFamilyName(ref uint packageFamilyNameLength, global::System.Span<char> packageFamilyName)
		{
			fixed (char* packageFamilyName_ptr = &packageFamilyName.GetPinnableReference())
			{
				fixed (uint* packageFamilyNameLength_ptr = &packageFamilyNameLength)
				{
					return GetCurrentPackageFamilyName(packageFamilyNameLength_ptr, (global::Windows.Win32.Foundation.PWSTR)packageFamilyName_ptr);
				}
			}
		}

		/// <inheritdoc cref="SetInformationJobObject(HANDLE, JOBOBJECTINFOCLASS, void*, uint)"/>
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.1.2600")]
		[global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
		internal static unsafe global::Windows.Win32.Foundation.BOOL SetInformationJobObject(global::System.Runtime.InteropServices.SafeHandle hJob, global::Windows.Win32.System.JobObjects.JOBOBJECTINFOCLASS JobObjectInformationClass, void* lpJobObjectInformation, uint cbJobObjectInformationLength)
		{
			bool hJob_gen_AddRef = false;
			try
			{
				global::Windows.Win32.Foundation.HANDLE hJob_gen;
				if (hJob != null)
				{
					hJob.DangerousAddRef(ref hJob_gen_AddRef);
					hJob_gen = (global::Windows.Win32.Foundation.HANDLE)hJob.DangerousGetHandle();
				}
				else
				{
					throw new global::System.ArgumentNullException(nameof(hJob));
				}
				return SetInformationJobObject(hJob_gen, JobObjectInformationClass, lpJobObjectInformation, cbJobObjectInformationLength);
			}
			finally
			{
				if (hJob_gen_AddRef)
				{
					hJob.DangerousRelease();
				}
			}
		}

		/// <inheritdoc cref="AssignProcessToJobObject(HANDLE, HANDLE)"/>
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.1.2600")]
		[global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
		internal static global::Windows.Win32.Foundation.BOOL AssignProcessToJobObject(global::System.Runtime.InteropServices.SafeHandle hJob, global::System.Runtime.InteropServices.SafeHandle hProcess)
		{
			bool hJob_gen_AddRef = false;
			bool hProcess_gen_AddRef = false;
			try
			{
				global::Windows.Win32.Foundation.HANDLE hJob_gen;
				if (hJob != null)
				{
					hJob.DangerousAddRef(ref hJob_gen_AddRef);
					hJob_gen = (global::Windows.Win32.Foundation.HANDLE)hJob.DangerousGetHandle();
				}
				else
				{
					throw new global::System.ArgumentNullException(nameof(hJob));
				}
				global::Windows.Win32.Foundation.HANDLE hProcess_gen;
				if (hProcess != null)
				{
					hProcess.DangerousAddRef(ref hProcess_gen_AddRef);
					hProcess_gen = (global::Windows.Win32.Foundation.HANDLE)hProcess.DangerousGetHandle();
				}
				else
				{
					throw new global::System.ArgumentNullException(nameof(hProcess));
				}
				return AssignProcessToJobObject(hJob_gen, hProcess_gen);
			}
			finally
			{
				if (hJob_gen_AddRef)
				{
					hJob.DangerousRelease();
				}
				if (hProcess_gen_AddRef)
				{
					hProcess.DangerousRelease();
				}
			}
		}

		/// <inheritdoc cref="CoCreateInstance(Guid*, object, CLSCTX, Guid*, out object)"/>
		internal static global::Windows.Win32.Foundation.HRESULT CoCreateInstance<T>(in global::System.Guid rclsid, object pUnkOuter, global::Windows.Win32.System.Com.CLSCTX dwClsContext, out T ppv)
			where T : class
		{
			ref readonly global::System.Guid rclsid2 = ref rclsid;
			object pUnkOuter2 = pUnkOuter;
			global::Windows.Win32.System.Com.CLSCTX dwClsContext2 = dwClsContext;
			object ppv2;
			global::System.Guid guid = typeof(T).GUID;
			global::Windows.Win32.Foundation.HRESULT result = CoCreateInstance(in rclsid2, pUnkOuter2, dwClsContext2, in guid, out ppv2);
			ppv = (T)ppv2;
			return result;
		}

		/// <inheritdoc cref="CoCreateInstance(Guid*, object, CLSCTX, Guid*, out object)"/>
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
		[global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
		internal static unsafe global::Windows.Win32.Foundation.HRESULT CoCreateInstance(in global::System.Guid rclsid, object pUnkOuter, global::Windows.Win32.System.Com.CLSCTX dwClsContext, in global::System.Guid riid, out object ppv)
		{
			fixed (global::System.Guid* riid_ptr = &riid)
			{
				fixed (global::System.Guid* rclsid_ptr = &rclsid)
				{
					return CoCreateInstance(rclsid_ptr, pUnkOuter, dwClsContext, riid_ptr, out ppv);
				}
			}
		}

		/// <inheritdoc cref="CoRegisterClassObjectNative(Guid*, object, CLSCTX, REGCLS, uint*)"/>
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
		[global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
		internal static unsafe global::Windows.Win32.Foundation.HRESULT CoRegisterClassObject(in global::System.Guid rclsid, object pUnk, global::Windows.Win32.System.Com.CLSCTX dwClsContext, global::Windows.Win32.System.Com.REGCLS flags, out uint lpdwRegister)
		{
			fixed (uint* lpdwRegister_ptr = &lpdwRegister)
			{
				fixed (global::System.Guid* rclsid_ptr = &rclsid)
				{
					return CoRegisterClassObject(rclsid_ptr, pUnk, dwClsContext, flags, lpdwRegister_ptr);
				}
			}
		}

		/// <inheritdoc cref="CoRegisterClassObjectNative(Guid*, object, CLSCTX, REGCLS, uint*)"/>
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
		internal static unsafe global::Windows.Win32.Foundation.HRESULT CoRegisterClassObject(global::System.Guid* rclsid, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.IUnknown)] object pUnk, global::Windows.Win32.System.Com.CLSCTX dwClsContext, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U4)] global::Windows.Win32.System.Com.REGCLS flags, uint* lpdwRegister) => CoRegisterClassObjectNative(rclsid, pUnk, dwClsContext, flags, lpdwRegister);

		/// <inheritdoc cref="GetUserNameEx(EXTENDED_NAME_FORMAT, PWSTR, uint*)"/>
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
		[global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
		internal static unsafe global::Windows.Win32.Foundation.BOOLEAN GetUserNameEx(global::Windows.Win32.Security.Authentication.Identity.EXTENDED_NAME_FORMAT NameFormat, global::System.Span<char> lpNameBuffer, ref uint nSize)
		{
			fixed (uint* nSize_ptr = &nSize)
			{
				fixed (char* lpNameBuffer_ptr = &lpNameBuffer.GetPinnableReference())
				{
					return GetUserNameEx(NameFormat, (global::Windows.Win32.Foundation.PWSTR)lpNameBuffer_ptr, nSize_ptr);
				}
			}
		}

		/// <inheritdoc cref="GetLastInputInfo(LASTINPUTINFO*)"/>
		[global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
		[global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
		internal static unsafe global::Windows.Win32.Foundation.BOOL GetLastInputInfo(ref global::Windows.Win32.UI.Input.KeyboardAndMouse.LASTINPUTINFO plii)
		{
			fixed (global::Windows.Win32.UI.Input.KeyboardAndMouse.LASTINPUTINFO* plii_ptr = &plii)
			{
				return GetLastInputInfo(plii_ptr);
			}
		}
	}
}
