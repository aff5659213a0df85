/*
 * Runs a Win32 message loop on a hidden message window and lets other threads queue actions that
 * execute on the thread that called Run. BeginInvoke enqueues into a concurrent queue and posts a
 * registered message. WindowProc handles that message by running one queued action, then passes
 * other messages to UserProvidedWndProc and finally to DefWindowProc. Run blocks until WM_DESTROY
 * posts a quit message, which BeginShutdown triggers by posting WM_CLOSE. Errors from actions, the
 * user window procedure and Win32 calls are reported through UnhandledException rather than
 * thrown.
 */
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

namespace QuareFen.Windows;

public class WindowsMessageLoop : IWindowsMessageLoop
{
    private readonly ConcurrentQueue<Action> actionsQueue = [];
    /// <summary>
    /// Volatile because other threads read it in PostMessageIfValid while Run sets and clears it;
    /// zero means no window exists, and posts are then dropped.
    /// </summary>
    private volatile IntPtr hWnd;
    /// <summary>
    /// Holds the delegate whose function pointer goes into the window class; keeping this reference
    /// stops the garbage collector from freeing it while native code still calls it.
    /// </summary>
    private IWindowsMessageLoop.WndProc? windowProcDelegate;

    private const uint WM_CLOSE = 0x0010;
    private const uint WM_DESTROY = 0x0002;
    private const uint WM_QUIT = 0x0012;
    private const uint WM_CREATE = 0x0001;

    private const uint WS_OVERLAPPEDWINDOW = 0x00CF0000;

    private const uint CS_VREDRAW = 0x0001;
    private const uint CS_HREDRAW = 0x0002;

    private const uint COLOR_WINDOW = 5;
    private const uint COLOR_BACKGROUND = 1;

    /// <summary>
    /// RegisterWindowMessage returns the same id for the same string, giving a message number that
    /// doesn't clash with the fixed WM_ constants.
    /// </summary>
    private static readonly uint WM_PROCESSQUEUE = RegisterWindowMessage("ProcessQueue");

    [DllImport("user32.dll", EntryPoint = "RegisterWindowMessage", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern uint RegisterWindowMessage(string lpString);

    [DllImport("user32.dll", EntryPoint = "PeekMessage", SetLastError = true)]
    private static extern bool PeekMessage(out MSG lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax,
        uint wRemoveMsg);
    
    [DllImport("user32.dll", EntryPoint = "TranslateMessage")]
    private static extern bool TranslateMessage(ref MSG lpMsg);

    [DllImport("user32.dll", EntryPoint = "DispatchMessage")]
    private static extern IntPtr DispatchMessage(ref MSG lpMsg);

    [DllImport("user32.dll", EntryPoint = "PostMessage", SetLastError = true)]
    private static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll", EntryPoint = "DefWindowProc")]
    private static extern IntPtr DefWindowProc(IntPtr hWnd, uint uMsg, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll", EntryPoint = "DestroyWindow")]
    private static extern bool DestroyWindow(IntPtr hWnd);

    [DllImport("user32.dll", EntryPoint = "PostQuitMessage")]
    private static extern void PostQuitMessage(int nExitCode);

    [DllImport("user32.dll", EntryPoint = "GetMessage", SetLastError = true)]
    private static extern int GetMessage(out MSG lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax);

    [DllImport("user32.dll", EntryPoint = "RegisterClassExW", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern ushort RegisterClassExW([In] ref WNDCLASSEX lpWndClass);

    [DllImport("user32.dll", EntryPoint = "CreateWindowExW", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern IntPtr CreateWindowExW(
        uint dwExStyle,
        [MarshalAs(UnmanagedType.LPWStr)] string lpClassName,
        [MarshalAs(UnmanagedType.LPWStr)] string lpWindowName,
        uint dwStyle,
        int x,
        int y,
        int nWidth,
        int nHeight,
        IntPtr hWndParent,
        IntPtr hMenu,
        IntPtr hInstance,
        IntPtr lpParam);

    public event EventHandler<Exception>? UnhandledException = null;
    /// <summary>
    /// A non-zero return from this procedure becomes the final result; zero lets the message
    /// continue to the default handling in WindowProc.
    /// </summary>
    public IWindowsMessageLoop.WndProc? UserProvidedWndProc { get; init; }

    private IntPtr WindowProc(IntPtr hWnd, uint uMsg, IntPtr wParam, IntPtr lParam)
    {
        // Actions queued before the window existed could not be posted, because hWnd was still
        // zero, so window creation starts draining them.
        if (uMsg == WM_CREATE && !actionsQueue.IsEmpty)
        {
            BeginExecuteActionQueueItem(hWnd);
        }

        if (uMsg == WM_PROCESSQUEUE)
        {
            // custom event to force execution of methods that need to be called on the UI (main) window's moq loop
            BeginExecuteActionQueueItem(hWnd);
            return IntPtr.Zero;
        }
        
        var result = IntPtr.Zero;
        
        if (UserProvidedWndProc != null)
        {
            try
            {
                result = UserProvidedWndProc.Invoke(hWnd, uMsg, wParam, lParam);
            }
            catch (Exception exception)
            {
                UnhandledException?.Invoke(this, exception);
            }
            
            // A thrown exception leaves result at zero, so the message falls through to the
            // default handling.
            if (result != IntPtr.Zero)
            {
                return result;
            }
        }
        
        if (uMsg == WM_DESTROY)
        {
            // Posting the quit message makes GetMessage return 0, which ends RunMessageLoop.
            PostQuitMessage(0);
            return IntPtr.Zero;
        }

        return DefWindowProc(hWnd, uMsg, wParam, lParam);
    }

    private void BeginExecuteActionQueueItem(IntPtr hWnd)
    {
        // One action runs per message, and the next one is started by a fresh post, so other
        // window messages can be handled between queued actions. Posting from finally keeps the
        // queue draining even when an action throws.
        if (this.actionsQueue.TryDequeue(out var action))
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                UnhandledException?.Invoke(this, exception);
            }
            finally
            {
                if (!this.actionsQueue.IsEmpty)
                {
                    PostMessage(hWnd, WM_PROCESSQUEUE, IntPtr.Zero, IntPtr.Zero);
                }
            }
        }
    }

    private IntPtr CreateMessageWindow()
    {
        this.windowProcDelegate = WindowProc;
        
        // A new GUID per instance keeps class names unique, so a second loop in the process
        // doesn't fail by registering an existing class.
        var CLASS_NAME = "WndMsgClass" + Guid.NewGuid().ToString("N");
        var wc = new WNDCLASSEX
        {
            cbSize = Marshal.SizeOf(typeof(WNDCLASSEX)),
            cbClsExtra = 0,
            cbWndExtra = 0,
            hInstance = Marshal.GetHINSTANCE(typeof(WindowsMessageLoop).Module),
            hIcon = IntPtr.Zero,
            hCursor = IntPtr.Zero,
            lpszMenuName = null,
            lpszClassName = CLASS_NAME,
            lpfnWndProc = Marshal.GetFunctionPointerForDelegate(this.windowProcDelegate),
            hIconSm = IntPtr.Zero
        };

        if (RegisterClassExW(ref wc) == 0)
        {
            var errorCode = Marshal.GetLastWin32Error();
            var exception = new InvalidOperationException($"RegisterClassEx failed with ErrorCode: {errorCode}");
            this.UnhandledException?.Invoke(this, exception);
            return IntPtr.Zero;
        }

        // Create the window.
        var hWnd = CreateWindowExW(
            0, // Optional window styles
            wc.lpszClassName, // Window class
            "Hidden MessageLoop Window", // Window text
            WS_OVERLAPPEDWINDOW, // Window style
            0, 0, 100, 100, // position & size
            IntPtr.Zero, // Parent window
            IntPtr.Zero, // Menu
            wc.hInstance, // Instance handle
            IntPtr.Zero // Additional application data
        );

        if (hWnd == IntPtr.Zero)
        {
            var errorCode = Marshal.GetLastWin32Error();
            this.UnhandledException?.Invoke(this, new InvalidOperationException(
                $"CreateWindowEx failed with ErrorCode: {errorCode}"));
        }

        return hWnd;
    }

    public void BeginShutdown()
    {
        // DefWindowProc answers WM_CLOSE by destroying the window, which leads to WM_DESTROY and
        // the quit message, unless UserProvidedWndProc returns non-zero for it.
        PostMessageIfValid(WM_CLOSE);
    }
    
    public void BeginInvoke(Action action)
    {
        // The action is queued even when no window exists. It then waits for WM_CREATE or a later
        // post, and stays queued if the loop has already ended.
        this.actionsQueue.Enqueue(action);
        PostMessageIfValid(WM_PROCESSQUEUE);
    }

    private void PostMessageIfValid(uint message)
    {
        var currentHWnd = hWnd;
        if (currentHWnd == IntPtr.Zero)
        {
            return;
        }
        
        PostMessage(currentHWnd, message, IntPtr.Zero, IntPtr.Zero);
    }

    public void Run()
    {
        // Window creation and the loop must run on the same thread, because GetMessage only
        // returns messages for windows of the calling thread.
        this.hWnd = CreateMessageWindow();
        if (this.hWnd == IntPtr.Zero)
        {
            return;
        }
        
        RunMessageLoop();
        this.hWnd = IntPtr.Zero;
    }
    
    private void RunMessageLoop()
    {
        MSG msg;
        int result;
    	
        // GetMessage returns 0 for WM_QUIT, -1 on error and a positive value otherwise; the zero
        // window filter accepts messages for every window of this thread.
        while((result = GetMessage(out msg, IntPtr.Zero, 0, 0)) != 0)
        {
            // Handle potential errors
            if (result == -1)
            {
                var errorCode = Marshal.GetLastWin32Error();
                this.UnhandledException?.Invoke(this, new InvalidOperationException($"GetMessage returned an error. ErrorCode: {errorCode}"));
                
                break;
            }
        
            TranslateMessage(ref msg);
            DispatchMessage(ref msg);
        }
    }
    
    private struct MSG
    {
        public IntPtr hWnd;
        public uint message;
        public IntPtr wParam;
        public IntPtr lParam;
        public uint time;
        public POINT pt;
    }

    private struct POINT
    {
        public int x;
        public int y;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct WNDCLASSEX
    {
        public int cbSize;
        public int style;
        public IntPtr lpfnWndProc;
        public int cbClsExtra;
        public int cbWndExtra;
        public IntPtr hInstance;
        public IntPtr hIcon;
        public IntPtr hCursor;
        public IntPtr hbrBackground;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string lpszMenuName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string lpszClassName;
        public IntPtr hIconSm;
    }
}
