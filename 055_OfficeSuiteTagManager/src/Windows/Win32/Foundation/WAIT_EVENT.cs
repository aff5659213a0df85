namespace Windows.Win32.Foundation;

/// <summary>
/// The results of kernel32's WaitForSingleObject that the suite reads.
/// </summary>
internal enum WAIT_EVENT : uint
{
    WAIT_OBJECT_0 = 0x00000000,
    WAIT_ABANDONED = 0x00000080,
    WAIT_TIMEOUT = 0x00000102,
}
