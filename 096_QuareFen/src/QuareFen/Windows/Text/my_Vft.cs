/*
 * Defines a COM function table in native order: the IUnknown entries first, then one stdcall slot
 * that takes the object pointer and returns an HRESULT.
 */
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.System.Com;
using static Windows.Win32.PInvoke;

namespace QuareFen.Windows.Text;

/// <summary>
/// Sequential layout keeps the fields in slot order, so native callers that index the table find
/// the right pointer.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct my_Vft
{
    private readonly IUnknownVftbl iunknown;
    public readonly delegate* unmanaged[Stdcall]<void*, HRESULT> _GetFontCollection;
}
