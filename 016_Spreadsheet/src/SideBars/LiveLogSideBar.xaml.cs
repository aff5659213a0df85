using Spreadsheet.EventSources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using ExcelLibInterop;

namespace Spreadsheet.SideBars;

/// <summary>
/// Interaction logic for LiveLogSideBar.xaml
/// </summary>
public partial class LiveLogSideBar : UserControl
{
    private ObservableCollection<LogLine> _output = new ObservableCollection<LogLine>();
    private LiveLogWriter _writer;

    public LiveLogSideBar()
    {
        InitializeComponent();
        GlobalControlEvents.SideBarClosed += GlobalControlEvents_SideBarClosed;
        GlobalControlEvents.SideBarOpen += GlobalControlEvents_SideBarOpen;
    }

    private void GlobalControlEvents_SideBarClosed(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only this panel's own close matters; the event is raised for every side bar.
        if (e.PropertyName != "LiveLogSideBar")
            return;
        // Detaches the writer so the log stops feeding a closed panel.
        ExcelLib.RemoveLog(_writer);
        _writer = null;
    }

    private void GlobalControlEvents_SideBarOpen(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // A reopened panel stays loaded, so Loaded does not come again; the writer is registered
        // here instead.
        if (e.PropertyName == "LiveLogSideBar" && IsLoaded)
            UserControl_Loaded(this, null);
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        // Loaded can fire again when the panel is re-shown; the check stops a second writer being
        // registered.
        if (_writer == null)
        {
            _writer = new LiveLogWriter(_output);
            LogWindow.ItemsSource = _output;
            ExcelLib.AddLog(_writer);
        }
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    { }

    private void Button_Click_1(object sender, RoutedEventArgs e)
    { }

    private void Clear_Click(object sender, RoutedEventArgs e)
    {
        // With a writer, clearing goes through its mutex so it cannot run during a flush.
        if (_writer != null)
            _writer?.Clear();
        else
            _output.Clear();
    }

    private void Stop_Click(object sender, RoutedEventArgs e)
    {
        ExcelLib.RemoveLog(_writer);
        _writer = null;
    }

    /// <summary>
    /// All writers share _output, so restarting after Stop appends to the old lines.
    /// </summary>
    private void Start_Click(object sender, RoutedEventArgs e)
    {
        if (_writer == null)
        {
            _writer = new LiveLogWriter(_output);
            ExcelLib.AddLog(_writer);
        }
    }

    private void Pause_Click(object sender, RoutedEventArgs e)
    {
        _writer?.Pause();
    }
}

/// <summary>
/// Describes one line in the live log output.
/// </summary>
public class LogLine
{
    public int lineNumber { get; set; }
    public string message { get; set; }
}

/// <summary>
/// Represents our log writer. It implements the WriteLog method, which is called by the main app every time something is logged.
/// It persists the messages from the last logging event (it could have been more than one) and then displays them on the
/// UI thread (since it is modifying the UI).
/// </summary>
class LiveLogWriter : LogWriter
{
    /// <summary>
    /// Messages held until the next UI flush; guarded by m.
    /// </summary>
    private List<string> cache = new List<string>();
    private ObservableCollection<LogLine> _output;
    private Mutex m = new Mutex();
    bool paused = false;

    public LiveLogWriter(ObservableCollection<LogLine> output)
    {
        _output = output;
    }

    public override void WriteLog(string message)
    {
        bool show = false;
        m.WaitOne();
        if (!paused)
        {
            // Only the message that makes the cache non-empty queues a flush; later ones ride on
            // that pending flush, so one dispatcher call covers a burst.
            show = cache.Count == 0;
            cache.Add(message);
        }
        m.ReleaseMutex();
        if (show)
        {
            // The flush runs on the UI thread because _output is bound to the ListBox.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(() =>
            {
                m.WaitOne();
                foreach (string s in cache)
                {
                    // Line numbers follow the current count, so after Clear numbering restarts at
                    // 1.
                    _output.Add(new LogLine { lineNumber = _output.Count + 1, message = s });
                }
                cache.Clear();
                m.ReleaseMutex();
            }));
        }
    }
    public void Pause()
    {
        m.WaitOne();
        // Toggles pausing; while paused, incoming messages are dropped.
        paused = !paused;
        // Flushes what is already cached so nothing queued before pausing is lost.
        foreach (string s in cache)
        {
            _output.Add(new LogLine { lineNumber = _output.Count + 1, message = s });
        }
        cache.Clear();
        m.ReleaseMutex();
    }
    public void Clear()
    {
        m.WaitOne();
        _output.Clear();
        m.ReleaseMutex();
    }
}
