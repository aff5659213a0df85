/*
 * Hosts a hidden text box (ImeText) that receives input-method composition and turns it into
 * ReplaceText calls on an ITextEditor, while drawing its own caret frame. A window of up to
 * MaxTextToLoad characters on each side of the editor's Selection is copied into the text box, and
 * _refTextPos maps text-box indexes back to document positions. Composition start, update and
 * finish events become edits, and caret moves inside the text box are written back into Selection.
 * Selection callbacks, composition handlers and dispatcher-deferred reloads share suppression
 * flags and the recorded composition range, so edits made during composition do not reload the
 * text box or end the composition. A blink storyboard toggles the frame, and a thresholded
 * snapshot of the background under the caret supplies the caret image and its black or white
 * color.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using QuareFen.Logging;
using QuareFen.Wpf.Utils;
using Application = System.Windows.Application;
using Cursors = System.Windows.Input.Cursors;
using Match = System.Text.RegularExpressions.Match;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using Regex = System.Text.RegularExpressions.Regex;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;
using Window = System.Windows.Window;

namespace MiraLor.Input
{
    public partial class IMECursor : UserControl
    {
        /// <summary>
        /// Win32 message ids checked by NativeMessagesHook: non-client activation, which the hook
        /// uses to refresh the frame when the window's active state changes, and IME notifications,
        /// which trigger a re-read of the text-box selection.
        /// </summary>
        private const int WM_NCACTIVATE = 0x0086;
        private const int WM_IME_NOTIFY = 0x0282;

        /// <summary>
        /// Win32 call that returns the current foreground window handle; IsForegroundWindow
        /// compares it with this control's HwndSource handle.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
        private static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// Parameterless routed commands with no text or gestures; by name each matches one of the
        /// _Executed handlers near the end of the class.
        /// </summary>
        public static readonly RoutedUICommand RunTestsCommand = new RoutedUICommand();

        public static readonly RoutedUICommand RunTestsGroupCommand = new RoutedUICommand();

        public static readonly RoutedUICommand ChangeInputToHiraganaCommand = new RoutedUICommand();

        public static readonly RoutedUICommand ChangeInputToHanCommand = new RoutedUICommand();

        public static readonly RoutedUICommand ChangeInputToChineseCommand = new RoutedUICommand();

        public static readonly RoutedUICommand ChangeInputToPolishCommand = new RoutedUICommand();

        /// <summary>
        /// Changing the editor moves the TextChanged and CompleteComposition subscriptions from the
        /// old editor to the new one and clears the text box.
        /// </summary>
        public static readonly DependencyProperty TextEditorProperty = DependencyProperty.Register("TextEditor", typeof(ITextEditor), typeof(IMECursor), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, OnTextEditorChanged));

        /// <summary>
        /// Inherited, so a Selection set on an ancestor reaches this control; the Empty default
        /// gives IsCursorFrameVisible a false result until a real selection arrives.
        /// </summary>
        public static readonly DependencyProperty SelectionProperty = DependencyProperty.Register("Selection", typeof(TextSelection), typeof(IMECursor), new FrameworkPropertyMetadata(TextSelection.Empty, FrameworkPropertyMetadataOptions.Inherits, OnSelectionChanged));

        /// <summary>
        /// Inherited; the callback mirrors the value into _disableSelectionChanges, which
        /// OnSelectionChanged and IsCursorFrameBlinking read instead of calling GetValue.
        /// </summary>
        public static readonly DependencyProperty DisableSelectionChangesProperty = DependencyProperty.Register("DisableSelectionChanges", typeof(bool), typeof(IMECursor), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits, OnDisableSelectionChangesChanged));

        public static readonly DependencyProperty IsReadonlyProperty = DependencyProperty.Register("IsReadonly", typeof(bool), typeof(IMECursor), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits, OnIsReadonlyChanged));

        /// <summary>
        /// Output brush written by UpdateCursorImage: an inverted, black-and-white copy of the
        /// background behind the caret.
        /// </summary>
        public static readonly DependencyProperty CursorImageProperty = DependencyProperty.Register(nameof(CursorImage), typeof(Brush), typeof(IMECursor), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Attached marker; FindCursorCanvas climbs from this control to the nearest ancestor where
        /// it is true and then captures from the first opaque element at or above it.
        /// </summary>
        public static readonly DependencyProperty IsCursorContainerProperty = DependencyProperty.RegisterAttached("IsCursorContainer", typeof(bool?), typeof(IMECursor), new FrameworkPropertyMetadata(default(bool?), FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty CursorFrameVisibleProperty = DependencyProperty.Register(nameof(CursorFrameVisible), typeof(bool), typeof(IMECursor), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Toggled by the blink storyboard, which SetupBlinkAnimation points at this control; the
        /// change callback shows or hides CursorFrame.
        /// </summary>
        internal static readonly DependencyProperty IsBlinkProperty = DependencyProperty.Register(nameof(IsBlink), typeof(bool), typeof(IMECursor), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits, IsBlinkPropertyChanged));

        /// <summary>
        /// Written by UpdateCursorImage as either "000000" or "FFFFFF", whichever color most
        /// background pixels were mapped to.
        /// </summary>
        public static readonly DependencyProperty CursorColorHexProperty = DependencyProperty.Register(nameof(CursorColorHex), typeof(string), typeof(IMECursor), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Document positions of the composition recorded by HandleComposition; both are -1 when no
        /// composition range is known.
        /// </summary>
        private int _compositionStart = -1;

        private int _compositionEnd = -1;

        /// <summary>
        /// Static, so the limit is shared by every IMECursor instance, while the setter reloads
        /// only the instance it is called on.
        /// </summary>
        private static int _maxTextToLoad = 100;

        /// <summary>
        /// Layout-dependent work (native hook, canvas lookup, composition handlers) waits for
        /// Loaded; the constructor only prepares the storyboard and sizes the frame to the system
        /// caret width.
        /// </summary>
        public IMECursor()
        {
            InitializeComponent();
            SetupBlinkAnimation();
            CursorFrame.Width = SystemParameters.CaretWidth;
            Loaded += IMECursor_Loaded;
            Unloaded += IMECursor_Unloaded;
            SizeChanged += IMECursor_SizeChanged;
        }

        /// <summary>
        /// Reads a non-public static property of EditingCommands by reflection. A missing property
        /// makes GetValue throw on null, which is logged and yields null; a value of another type
        /// also yields null through the as cast.
        /// </summary>
        public static RoutedUICommand Space
        {
            get
            {
                try
                {
                    return typeof(EditingCommands).GetProperty("Space", BindingFlags.NonPublic | BindingFlags.Static)
                        .GetValue(null, null) as RoutedUICommand;
                }
                catch (Exception ex)
                {
                    Log.WriteError(nameof(IMECursor), $"Space command not found:\n {ex}");
                }

                return null;
            }
        }

        public static RoutedUICommand ShiftSpace
        {
            get
            {
                try
                {
                    return typeof(EditingCommands).GetProperty("ShiftSpace", BindingFlags.NonPublic | BindingFlags.Static)
                        .GetValue(null, null) as RoutedUICommand;
                }
                catch (Exception ex)
                {
                    Log.WriteError(nameof(IMECursor), $"ShiftSpace command not found:\n {ex}");
                }

                return null;
            }
        }

        /// <summary>
        /// Editor that supplies text through GetText and GetTextLength and receives every
        /// composition edit through ReplaceText.
        /// </summary>
        public ITextEditor TextEditor
        {
            get { return (ITextEditor)GetValue(TextEditorProperty); }
            set { SetValue(TextEditorProperty, value); }
        }
        
        public TextSelection Selection
        {
            get { return (TextSelection)GetValue(SelectionProperty); }
            set { SetValue(SelectionProperty, value); }
        }

        public bool DisableSelectionChanges
        {
            get { return (bool)GetValue(DisableSelectionChangesProperty); }
            set { SetValue(DisableSelectionChangesProperty, value); }
        }

        public bool IsReadonly
        {
            get { return (bool)GetValue(IsReadonlyProperty); }
            set { SetValue(IsReadonlyProperty, value); }
        }

        /// <summary>
        /// Document start of the composition last sent to the editor, or -1.
        /// </summary>
        public int CompositionStart
        {
            get { return _compositionStart; }
        }

        public int CompositionEnd
        {
            get { return _compositionEnd; }
        }

        /// <summary>
        /// True only when the inner text box has keyboard focus and the top-level window is the
        /// Win32 foreground window, so focus held in an inactive window does not count.
        /// </summary>
        public bool IsKeyboardFocused
        {
            get { return (ImeText.IsKeyboardFocused && IsForegroundWindow()); }
        }

        /// <summary>
        /// Cached result of the last CheckInterimSelectionChanged pass, not a fresh reflection
        /// read.
        /// </summary>
        public bool IsInterimSelection
        {
            get { return _lastInterimSelection; }
        }

        public Brush CursorImage
        {
            get => (Brush)GetValue(CursorImageProperty);
            set => SetValue(CursorImageProperty, value);
        }

        public bool CursorFrameVisible
        {
            get => (bool)GetValue(CursorFrameVisibleProperty);
            set => SetValue(CursorFrameVisibleProperty, value);
        }

        internal bool IsBlink
        {
            get { return (bool)GetValue(IsBlinkProperty); }
            set { SetValue(IsBlinkProperty, value); }
        }

        public string CursorColorHex
        {
            get => (string)GetValue(CursorColorHexProperty);
            set => SetValue(CursorColorHexProperty, value);
        }

        /// <summary>
        /// Setting the limit reloads this cursor's text window through the deferred
        /// LoadTextInCursor.
        /// </summary>
        internal int MaxTextToLoad
        {
            get
            {
                return _maxTextToLoad;
            }
            set
            {
                _maxTextToLoad = value;
                LoadTextInCursor();
            }
        }

        internal bool IsFocusWithin
        {
            get { return ImeText.IsFocused; }
        }

        /// <summary>
        /// Frame is shown only when Selection is not empty, is a caret according to IsCursor, and
        /// the text box has logical focus.
        /// </summary>
        internal bool IsCursorFrameVisible
        {
            get { return !Selection.IsEmpty() && Selection.IsCursor() && IsFocusWithin; }
        }

        /// <summary>
        /// Blinking adds four conditions to visibility: selection changes are enabled, the control
        /// is writable, and the text box has keyboard focus in the foreground window.
        /// </summary>
        internal bool IsCursorFrameBlinking
        {
            get { return !_disableSelectionChanges && IsCursorFrameVisible && !IsReadonly && IsKeyboardFocused; }
        }

        /// <summary>
        /// True while the storyboard exists and its clock is in any state other than Stopped.
        /// </summary>
        internal bool IsBlinkRunning
        {
            get { return _blinkAnimation != null && _blinkAnimation.GetCurrentState() != ClockState.Stopped; }
        }

        public static void SetIsCursorContainer(FrameworkElement element, bool? value)
        {
            element.SetValue(IsCursorContainerProperty, value);
        }

        public static bool? GetIsCursorContainer(FrameworkElement element)
        {
            return (bool?)element.GetValue(IsCursorContainerProperty);
        }

        /// <summary>
        /// Moves keyboard focus to the inner text box, which raises the focus events that update
        /// the frame, then schedules the CursorFrameVisible refresh at idle priority.
        /// </summary>
        public void Focus()
        {
            LogD("Focuse requested");
            if (!ImeText.IsKeyboardFocused)
            {
                Keyboard.Focus(ImeText);
            }
            else
            {
                LogD("Already focused");
            }

            UpdateCursorFrameVisible();
        }

        /// <summary>
        /// Does nothing without an active composition. If the text box's internal editor cannot be
        /// driven by reflection, clearing the text box content is the fallback.
        /// </summary>
        public void CompleteComposition()
        {
            LogD("CompleteComposition");
            if (_currentTextComposition != null)
            {
                if (!CompleteCompositionUsingReflection())
                {
                    ImeText.Text = string.Empty;
                }
            }
        }

        public void EnableDebugLogs(bool enable)
        {
            _enableDebugLogs = enable;
        }

        /// <summary>
        /// Any logical focus that lands on the UserControl is forwarded to the inner text box; the
        /// log line notes that Focus() is the intended entry point.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);


            ImeText.Focus();
            
            LogD("!!!! Warning you should use IMECursor.Focus() to focuse this element. !!!!!");
        }

        /// <summary>
        /// Keys consumed by the IME can move the text-box caret without a selection event, so their
        /// arrival schedules a selection comparison.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (e.Key == Key.ImeProcessed)
            {
                LogD("IME processed key {0}", e.ImeProcessedKey);
                CheckForSelectionChange();
            }
            else
            {
                LogD("Key {0}", e.Key);
            }
        }

        /// <summary>
        /// Composition currently open in the text box; non-null blocks LoadTextInCursorWorker from
        /// replacing the text box content.
        /// </summary>
        private TextComposition _currentTextComposition;

        /// <summary>
        /// Document length captured at the last load or composition step; CalcStartEnd clamps
        /// composition ranges to it.
        /// </summary>
        private int _textLen = 0;
        /// <summary>
        /// Document position that corresponds to index 0 of ImeText.Text.
        /// </summary>
        private int _refTextPos = 0;
        /// <summary>
        /// Length of a large selection left out of the text box; HandleComposition adds it to the
        /// end of the next replaced range and then resets it.
        /// </summary>
        private int _refTextSkippedTextLength = 0;

        /// <summary>
        /// Last selection, in document coordinates, known to match the text box;
        /// CheckForSelectionChange compares against it to avoid writing the same Selection back.
        /// </summary>
        private TextSelection _lastSelectionInTextBox = new TextSelection(0, 0);

        /// <summary>
        /// Pending dispatcher operations; each scheduler aborts its previous operation so only the
        /// most recent request runs.
        /// </summary>
        private DispatcherOperation _lastSelectionChangeOperation = null;

        private DispatcherOperation _lastLoadTextOperation = null;

        private DispatcherOperation _updateCursorOperation;

        private static void OnTextEditorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is IMECursor control)
            {
                ITextEditor textEditor = e.NewValue as ITextEditor;
                ITextEditor oldTextEditor = e.OldValue as ITextEditor;
                if (oldTextEditor != null)
                {
                    oldTextEditor.TextChanged -= control.TextEditor_TextChanged;
                    oldTextEditor.CompleteComposition -= control.TextEditor_CompleteComposition;
                }

                if (textEditor != null)
                {
                    textEditor.TextChanged += control.TextEditor_TextChanged;
                    textEditor.CompleteComposition += control.TextEditor_CompleteComposition;
                }

                // The null-conditional skips the clear when ImeText has not been created yet.
                control.ImeText?.Clear();
            }
        }

        /// <summary>
        /// With changes disabled the callback only refreshes the frame. Otherwise, unless the
        /// change came from this control itself, a different selection ends the composition and
        /// reloads the text at once, while an equal value reloads through the deferred path.
        /// </summary>
        private static void OnSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is IMECursor control)
            {
                if (control._disableSelectionChanges)
                {
                    control.LogD("OnSelectionChanged disabled");
                    control.UpdateCursorFrame();
                }
                else
                {
                    control.UpdateCursorFrame();
                    
                    if (control._suppressSelectionChangedEvents)
                    {
                        control.LogD("OnSelectionChanged suppressed");
                    }
                    else
                    {
                        control.LogD("OnSelectionChanged is called");

                        TextSelection selection = (TextSelection)e.NewValue;
                        TextSelection oldSelection = (TextSelection)e.OldValue;

                        if (!selection.Equals(oldSelection))
                        {
                            control.LogD("Complete composition by selection changed. from {0}-{1} to {2}-{3}", oldSelection.Start, oldSelection.End, selection.Start, selection.End);
                            // The flag stops the Selection writes made while ending the
                            // composition from re-entering this branch.
                            control._suppressSelectionChangedEvents = true;
                            control.CompleteComposition();
                            control._suppressSelectionChangedEvents = false;
                        
                            // Runs synchronously so the text box holds the new window before any
                            // further input event is handled.
                            control.LoadTextInCursorWorker();
                        }
                        else
                        {
                            control.LoadTextInCursor();
                        }
                    }
                }
            }
        }

        private bool _suppressSelectionChangedEvents = false;
        private bool _disableSelectionChanges = false;

        private static void OnDisableSelectionChangesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is IMECursor control && e.NewValue is bool)
            {
                control._disableSelectionChanges = (bool)e.NewValue;
                if (!control._disableSelectionChanges)
                {
                    // Re-enabling catches up on selection changes that were ignored while
                    // disabled.
                    control.HandleSelectionChange();
                }
            }
        }

        /// <summary>
        /// Shows or hides the frame on each storyboard tick, but only while the frame is both
        /// visible and meant to blink.
        /// </summary>
        private static void IsBlinkPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var imeCursor = d as IMECursor;
            if (imeCursor.IsCursorFrameVisible && imeCursor.IsCursorFrameBlinking)
            {
                imeCursor.BlinkCaret((bool)e.NewValue);
            }
        }

        private static void OnIsReadonlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is IMECursor control)
            {
                control.ImeText.IsReadOnly = (bool)e.NewValue;
                control.UpdateCursorFrame();
                control.LogD("Readonly {0}", control.IsReadonly);
            }
        }

        private bool? _lastIsFrameVisible = null;

        private bool? _lastIsFrameBlinking = null;

        private Storyboard _blinkAnimation;

        private int _lastBlinkTime = 0;

        /// <summary>
        /// The width is reset on each tick, so an interim-selection width set by
        /// CheckInterimSelectionChanged is replaced by the caret width when this runs; showing also
        /// refreshes the background image first.
        /// </summary>
        private void BlinkCaret(bool show)
        {
            CursorFrame.Width = SystemParameters.CaretWidth;
            
            if (show)
            {
                UpdateCursorImage();
            }
            
            CursorFrame.Visibility = show ? Visibility.Visible : Visibility.Hidden;
            
        }

        private bool _enableDebugLogs = false;

        /// <summary>
        /// Arguments are formatted only when debug logging is enabled, so disabled logging costs
        /// only the call.
        /// </summary>
        private void LogD(string format, params object[] args)
        {
            if (_enableDebugLogs)
            {
                Log.WriteRelease(nameof(IMECursor), string.Format(format, args));
            }
        }

        /// <summary>
        /// Deferred to ApplicationIdle so focus and selection have settled. The frame container
        /// stays visible when the text box is focused, or when a non-empty selection exists that is
        /// not a caret.
        /// </summary>
        private void UpdateCursorFrameVisible()
        {
            Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                new Action(() => { CursorFrameVisible = IsFocusWithin || !Selection.IsEmpty() && !Selection.IsCursor(); }));
        }

        /// <summary>
        /// Configures the "blinkCaret" storyboard's first child from the system caret blink time.
        /// Example: 530 ms gives a 530 ms repeating cycle with the second key frame at 265 ms
        /// (integer division), so the caret flips halfway through. A time of 0 or less gives zero
        /// repeats and zero duration.
        /// </summary>
        private void SetupBlinkAnimation()
        {
            _blinkAnimation = Resources["blinkCaret"] as Storyboard;
            if (_blinkAnimation != null)
            {
                int blinkTime = System.Windows.Forms.SystemInformation.CaretBlinkTime;
                // Stored so CheckForBlinkTimeChange can detect a changed system setting on the
                // next keyboard focus.
                _lastBlinkTime = blinkTime;
                if (_blinkAnimation.Children.Count > 0)
                {
                    var booleanAnimation = _blinkAnimation.Children[0] as BooleanAnimationUsingKeyFrames;
                    if (booleanAnimation != null)
                    {
                        // Points the animation at this control, so the storyboard animates IsBlink
                        // on this instance.
                        booleanAnimation.SetValue(Storyboard.TargetProperty, this);

                        if (blinkTime > 0)
                        {
                            booleanAnimation.Duration = TimeSpan.FromMilliseconds(blinkTime);
                            booleanAnimation.RepeatBehavior = RepeatBehavior.Forever;
                            if (booleanAnimation.KeyFrames.Count > 1)
                            {
                                booleanAnimation.KeyFrames[1].KeyTime = TimeSpan.FromMilliseconds(blinkTime / 2);
                            }
                        }
                        else
                        {
                            //disable blink
                            booleanAnimation.RepeatBehavior = new RepeatBehavior(0);
                            booleanAnimation.Duration = TimeSpan.FromMilliseconds(0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clearing any Visibility animation on CursorFrame lets BlinkCaret's local value take
        /// effect, leaving the frame steadily shown or hidden according to IsCursorFrameVisible.
        /// </summary>
        private void StopBlinking()
        {
            _blinkAnimation.Stop();
            CursorFrame.BeginAnimation(VisibilityProperty, null);
            BlinkCaret(IsCursorFrameVisible);
            UpdateCursorFrameVisible();
        }

        private void StartBlinking()
        {
            _blinkAnimation.Begin();
            UpdateCursorFrameVisible();
        }

        /// <summary>
        /// Adds a window-procedure hook on the top-level window's HwndSource and keeps that source
        /// so the same hook can be removed on unload.
        /// </summary>
        private void HookToNativeMessages()
        {
            Window mainWindow = Window.GetWindow(this);
            
            if (mainWindow != null)
            {
                var src = HwndSource.FromHwnd(new WindowInteropHelper(mainWindow).Handle);
                src?.AddHook(NativeMessagesHook);
                _wmNcActiveHookedOnWindow = src;
            }
        }

        private HwndSource _wmNcActiveHookedOnWindow;
        
        private void RemoveHookToNativeMessages()
        {
            _wmNcActiveHookedOnWindow?.RemoveHook(NativeMessagesHook);
            _wmNcActiveHookedOnWindow = null;
        }

        /// <summary>
        /// Returns zero without setting handled, so both messages still reach normal processing.
        /// The activation refresh is posted to the dispatcher rather than run inside the window
        /// procedure.
        /// </summary>
        private IntPtr NativeMessagesHook(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_NCACTIVATE)
            {
                LogD("Received WM_NCACTIVATE.");
                Application.Current.Dispatcher.BeginInvoke(new Action(() => { Window_ActiveChanged(); }));
            }
            else if (msg == WM_IME_NOTIFY)
            {
                LogD("Received WM_IME_NOTIFY.");
                CheckForSelectionChange();
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Loaded can fire more than once for the same element, so every handler is first removed
        /// through the unload path and then added again, keeping exactly one subscription of each.
        /// </summary>
        private void IMECursor_Loaded(object sender, RoutedEventArgs e)
        {
            LogD("Call unloaded to avoid duplicate handlers.");
            IMECursor_Unloaded(sender, e);


            TextCompositionManager.AddPreviewTextInputStartHandler(ImeText, OnPreviewTextInputStart);
            TextCompositionManager.AddPreviewTextInputUpdateHandler(ImeText, OnPreviewTextInputUpdate);
            TextCompositionManager.AddPreviewTextInputHandler(ImeText, OnPreviewTextInput);


            ImeText.IsKeyboardFocusedChanged += ImeText_IsKeyboardFocusedChanged;
            ImeText.GotFocus += ImeText_GotFocus;
            ImeText.LostFocus += ImeText_LostFocus;

            HookToNativeMessages();

            // The capture target is looked up before LayoutUpdated is attached, because
            // UpdateCursorImage returns early while _canvas is null.
            _canvas = FindCursorCanvas();
            LayoutUpdated += IMECursor_LayoutUpdated;
            UpdateCursorFrame();

            LogD("Loaded");
        }

        private void IMECursor_Unloaded(object sender, RoutedEventArgs e)
        {
            LogD("Unloaded");
            LayoutUpdated -= IMECursor_LayoutUpdated;
            ImeText.IsKeyboardFocusedChanged -= ImeText_IsKeyboardFocusedChanged;
            ImeText.GotFocus -= ImeText_GotFocus;
            ImeText.LostFocus -= ImeText_LostFocus;
            
            RemoveHookToNativeMessages();

            TextCompositionManager.RemovePreviewTextInputStartHandler(ImeText, OnPreviewTextInputStart);
            TextCompositionManager.RemovePreviewTextInputUpdateHandler(ImeText, OnPreviewTextInputUpdate);
            TextCompositionManager.RemovePreviewTextInputHandler(ImeText, OnPreviewTextInput);
        }

        /// <summary>
        /// Every layout pass schedules one background-priority image refresh, aborting the previous
        /// unstarted one so repeated layout passes produce a single capture.
        /// </summary>
        private void IMECursor_LayoutUpdated(object sender, EventArgs e)
        {
            if (_updateCursorOperation != null)
            {
                _updateCursorOperation.Abort();
                _updateCursorOperation = null;
            }
            
            // Posted through EldaNix.Current's dispatcher; when that object or its dispatcher is
            // null no refresh is scheduled.
            _updateCursorOperation = MiraLor.EldaNix.Current?.Dispatcher?.BeginInvoke(DispatcherPriority.Background, new Action(UpdateCursorImage));
        }

        /// <summary>
        /// Reads rotation only from this element's own RenderTransform: angles of every
        /// RotateTransform in a group are summed, and a lone RotateTransform is used directly. The
        /// result is negated radians, so 90 degrees returns -π/2 and ancestor rotations are not
        /// included.
        /// </summary>
        private double GetAngleFromUI(UIElement obj)
        {
            double angle = 0;
            
            var renderTransform = obj.RenderTransform;
            if (renderTransform is TransformGroup)
            {
                foreach (var transform in ((TransformGroup) obj.RenderTransform).Children)
                {
                    if (transform is RotateTransform)
                    {
                        RotateTransform rotateTransform = (RotateTransform) transform;
                        angle += rotateTransform.Angle;
                    }
                }
            }

            if (renderTransform is RotateTransform)
            {
                angle = ((RotateTransform) renderTransform).Angle;
            }

            return -angle / 180 * Math.PI;
        }

        /// <summary>
        /// A rising edge of keyboard focus re-reads the system blink time; every focus change then
        /// re-evaluates the frame.
        /// </summary>
        private void ImeText_IsKeyboardFocusedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool)
            {
                var newValue = (bool)e.NewValue;
                var oldValue = (bool)e.OldValue;

                if (newValue && !oldValue)
                {
                    CheckForBlinkTimeChange();
                }
                
                UpdateCursorFrame();
            }
        }

        private void ImeText_LostFocus(object sender, RoutedEventArgs e)
        {
            LogD("Lost Focus");
            UpdateCursorFrame();
        }

        private void ImeText_GotFocus(object sender, RoutedEventArgs e)
        {
            
            LogD("Got Focus");
            UpdateCursorFrame();
        }

        private void Window_ActiveChanged()
        {
            LogD("Window Active changed");
            UpdateCursorFrame();
        }

        /// <summary>
        /// Compares this control's HwndSource handle with the Win32 foreground window; returns
        /// false when the control is not in an HwndSource.
        /// </summary>
        private bool IsForegroundWindow()
        {
            HwndSource src = PresentationSource.FromVisual(this) as HwndSource;
            return src != null && src.Handle == GetForegroundWindow();
        }

        private void CheckForBlinkTimeChange()
        {
            if (_lastBlinkTime != System.Windows.Forms.SystemInformation.CaretBlinkTime)
            {
                LogD("New blink time");
                SetupBlinkAnimation();
            }
        }

        /// <summary>
        /// Restarting the storyboard resets the blink phase, so each frame update during blinking
        /// begins a fresh cycle.
        /// </summary>
        private void RestartCursorBlink()
        {
            if (_lastIsFrameBlinking.HasValue && _lastIsFrameBlinking.Value && _blinkAnimation != null)
            {
                LogD("Restart cursor blinking");
                _blinkAnimation.Stop();
                _blinkAnimation.Begin();
            }
        }

        /// <summary>
        /// Edge-triggered: visibility and blinking are applied only when they differ from the
        /// cached values, and both are applied on the first call while the caches are null. When
        /// the blinking state is unchanged, a running blink is restarted instead.
        /// </summary>
        private void UpdateCursorFrame()
        {
            LogD("UpdateCursorFrame IsVisible: {0} IsBlinking: {1}, IsFocusWithin: {2}, IsKeyboardFocused: {3}",
                IsCursorFrameVisible, IsCursorFrameBlinking, IsFocusWithin, IsKeyboardFocused);
            
            if (!_lastIsFrameVisible.HasValue || _lastIsFrameVisible.Value != IsCursorFrameVisible)
            {
                _lastIsFrameVisible = IsCursorFrameVisible;
                BlinkCaret(_lastIsFrameVisible.Value);

                if (_lastIsFrameVisible.Value)
                {
                    LogD("Frame become visible.");
                }
                else
                {
                    LogD("Frame hidden.");
                }
            }

            //handle blink
            if (!_lastIsFrameBlinking.HasValue || _lastIsFrameBlinking.Value != IsCursorFrameBlinking)
            {
                _lastIsFrameBlinking = IsCursorFrameBlinking;

                if (_blinkAnimation != null)
                {
                    if (_lastIsFrameBlinking.Value)
                    {
                        LogD("Begin blinking");
                        StartBlinking();
                    }
                    else
                    {
                        LogD("Stop blinking");
                        StopBlinking();
                    }
                }
            }
            else
            {
                RestartCursorBlink();
            }
        }

        /// <summary>
        /// With an open composition the text box's composition is first ended by reflection,
        /// followed by a reload. If that fails, the text-box selection is moved inside the loaded
        /// window, and only when the new selection lies outside it is the composition ended through
        /// the suppressed-finish path.
        /// </summary>
        private void HandleSelectionChange()
        {
            LogD("HandleSelectionChange called.");

            if (_currentTextComposition != null)
            {
                if (CompleteCompositionUsingReflection())
                {
                    LoadTextInCursorWorker();
                }
                else
                {
                    if (!TryUpdateSelectionWhileComposing())
                    {
                        ReloadTextFinishingComposition();
                    }
                }
            }
            else
            {
                LoadTextInCursorWorker();
            }
        }

        /// <summary>
        /// Deferred so the text box has applied the key or IME message before its selection is
        /// read. Text-box indexes are shifted by _refTextPos: with _refTextPos 150 and a box
        /// selection 100-110, Selection becomes 250-260.
        /// </summary>
        private void CheckForSelectionChange()
        {
            if (_lastSelectionChangeOperation != null)
            {
                _lastSelectionChangeOperation.Abort();
            }

            _lastSelectionChangeOperation = Dispatcher.BeginInvoke(new Action(() =>
            {
                TextSelection newSelection = new TextSelection(_refTextPos + ImeText.SelectionStart, _refTextPos + ImeText.SelectionStart + ImeText.SelectionLength);

                var cmp = _lastSelectionInTextBox;
                if (cmp.End == _textLen + 1)
                {
                    // fix for korean position for empty selection
                    cmp = new TextSelection(cmp.Start, cmp.End - 1);
                }

                if (!newSelection.Equals(cmp))
                {
                    LogD("Update selection refPos: {2} {0}-{1}", newSelection.Start, newSelection.End, _refTextPos);
                    
                    // The flag makes OnSelectionChanged only refresh the frame, so this write
                    // neither ends the composition nor reloads the text box.
                    _suppressSelectionChangedEvents = true;
                    
                    try
                    {
                        Selection = newSelection;
                    }
                    finally
                    {
                        _suppressSelectionChangedEvents = false;
                    }

                    _lastSelectionInTextBox = newSelection;
                }
                else
                {
                    LogD("Selection {0}-{1} not updated", newSelection.Start, newSelection.End);
                }
                
                CheckInterimSelectionChanged();
            }));
        }


        /// <summary>
        /// Height is copied to the text box and the frame; width follows the control only while an
        /// interim selection widens the frame, never below the caret width.
        /// </summary>
        private void IMECursor_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.HeightChanged)
            {
                var h = e.NewSize.Height;
                ImeText.Height = h;
                CursorFrame.Height = h;
                LogD("New height {0}", h);
            }

            if (e.WidthChanged && _lastInterimSelection)
            {
                CursorFrame.Width = Math.Max(e.NewSize.Width, SystemParameters.CaretWidth);
            }
        }

        /// <summary>
        /// Editor text changes end any open composition; otherwise the text window is reloaded
        /// through the deferred path.
        /// </summary>
        private void TextEditor_TextChanged()
        {
            LogD("Received TextChanged event");
            ReloadTextFinishingComposition();
        }

        private void TextEditor_CompleteComposition()
        {
            LogD("App requested complete composition.");
            CompleteComposition();
        }

        /// <summary>
        /// Gets the text box's non-public TextEditor property and invokes its non-public
        /// CompleteComposition method. Any reflection failure, or a null internal editor, returns
        /// false and leaves _currentTextComposition set.
        /// </summary>
        private bool CompleteCompositionUsingReflection()
        {
            try
            {
                object manager =
                    ImeText
                        .GetType()
                        .GetProperty("TextEditor", BindingFlags.NonPublic | BindingFlags.Instance)
                        .GetValue(ImeText, null);

                if (manager != null)
                {
                    manager
                        .GetType()
                        .GetMethod("CompleteComposition", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(manager, null);

                    _currentTextComposition = null;
                    
                    LogD("CompleteCompositionUsingReflection success");

                    return true;
                }
            }
            catch (Exception e)
            {
                LogD("CompleteCompositionUsingReflection failed:\n {0}", e);
            }

            LogD("CompleteCompositionUsingReflection failed");
            return false;
        }

        /// <summary>
        /// With a composition open, the suppress flag makes the next start and update events pass
        /// through and the finish event reset state and reload instead of committing text. Without
        /// one, the text is reloaded directly.
        /// </summary>
        private void ReloadTextFinishingComposition()
        {
            if (_currentTextComposition != null)
            {
                LogD("Complete current composition");
                _supressCompositionUpdatesUntilFinished = true;
                CompleteComposition();
            }
            else
            {
                LoadTextInCursor();
            }
        }

        private bool _supressCompositionUpdatesUntilFinished = false;
    
        /// <summary>
        /// Runs at Input priority and skips the reload when the control is no longer visible by
        /// then.
        /// </summary>
        private void LoadTextInCursor()
        {
            if (_lastLoadTextOperation != null)
            {
                _lastLoadTextOperation.Abort();
            }

            _lastLoadTextOperation = Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
            {
                if (IsVisible)
                {
                    LoadTextInCursorWorker();
                }
                else
                {
                    LogD("Cursor is not visible any more.");
                }
            }));
        }

        /// <summary>
        /// Returns true when no reload is needed: either the editor or selection is unusable and
        /// the box is cleared, or both selection ends fall inside the loaded window. Example:
        /// _refTextPos 150 and 210 loaded characters accept 150-359; an end of 360 counts as
        /// outside.
        /// </summary>
        private bool TryUpdateSelectionWhileComposing()
        {
            if (_currentTextComposition == null)
            {
                return false;
            }

            TextSelection selection = Selection;
            
            if (TextEditor == null || selection.Start < 0 || selection.End < 0)
            {
                ImeText.Text = string.Empty;
                ImeText.SelectionStart = 0;
                ImeText.SelectionLength = 0;
                _textLen = 0;
                _refTextPos = 0;

                LogD("TryUpdateSelectionWhileComposing no model for text");
                return true;
            }
            
            int textLength = ImeText.Text.Length;

            if (_refTextPos <= selection.Start && selection.Start < _refTextPos + textLength && _refTextPos <= selection.End && selection.End < _refTextPos + textLength)
            {
                LogD("TryUpdateSelectionWhileComposing will update the selection.");
                UpdateSelectionInTextBox(selection.Start - _refTextPos, selection.End - selection.Start);
                _lastSelectionInTextBox = selection;
                
                return true;
            }

            LogD("TryUpdateSelectionWhileComposing cannot update the selection. It is outside.");
            return false;
        }

        /// <summary>
        /// Copies up to _maxTextToLoad characters before and after the selection into the text box
        /// and selects the matching range. Example: selection 250-260 in a 1000-character document
        /// loads 150-360, sets _refTextPos to 150 and selects box range 100-110. Skipped while a
        /// composition is open, because replacing the text would disturb it.
        /// </summary>
        private void LoadTextInCursorWorker()
        {
            LogD("LoadTextInCursorWorker");
            if (_currentTextComposition != null)
            {
                LogD("LoadTextInCursorWorker not loaded because of active composition.");
                return;
            }

            ITextEditor textEditor = TextEditor;
            TextSelection selection = Selection;

            if (textEditor == null || selection.Start < 0 || selection.End < 0)
            {
                ImeText.Text = string.Empty;
                ImeText.SelectionStart = 0;
                ImeText.SelectionLength = 0;
                _textLen = 0;
                _refTextPos = 0;
                _lastSelectionInTextBox = new TextSelection(0, 0);
                
                LogD("LoadTextInCursorWorker no model for text");
            }
            else
            {
                int textLen = textEditor.GetTextLength();
                _textLen = textLen;
                _refTextSkippedTextLength = 0;
                _lastSelectionInTextBox = selection;
                
                // A selection of _maxTextToLoad characters or more is not loaded: only the text on
                // either side is, with a caret where the selection was. Example: selection 50-500
                // loads 0-50 plus 500-600, records 450 skipped characters and puts the caret at
                // box index 50.
                if (selection.Start < selection.End)
                {
                    if (selection.End - selection.Start < _maxTextToLoad)
                    {
                        LogD("Loaded whole selection");

                        int start = Math.Max(selection.Start - _maxTextToLoad, 0);
                        int end = Math.Min(selection.End + _maxTextToLoad, textLen);

                        _refTextPos = start;

                        string text = textEditor.GetText(start, end);
                        if (ImeText.Text != text)
                        {
                            LogD("LoadTextInCursorWorker text changed");
                            ImeText.Text = text;
                        }

                        UpdateSelectionInTextBox(selection.Start - start, selection.End - selection.Start);
                    }
                    else
                    {
                        LogD("Selection too large to load");
                        int startPos = Math.Max(selection.Start - _maxTextToLoad, 0);

                        int selStart = selection.Start;
                        string startText = textEditor.GetText(startPos, selStart);

                        int selEnd = selection.End;
                        int endPos = Math.Min(selection.End + _maxTextToLoad, textLen);
                        string endText = textEditor.GetText(selEnd, endPos);

                        _refTextPos = startPos;
                        _refTextSkippedTextLength = selEnd - selStart;

                        string newText = startText + endText;
                        if (ImeText.Text != newText)
                        {
                            ImeText.Text = newText;
                        }

                        UpdateSelectionInTextBox(selection.Start - startPos, 0);
                        // Recorded as a caret so CheckForSelectionChange compares against what the
                        // box shows rather than the full document selection.
                        _lastSelectionInTextBox = new TextSelection(selection.Start, selection.Start);
                    }

                    LogD("loaded from selection. Text: \n{0}|{1}|{2}",
                        ImeText.Text.Substring(0, ImeText.SelectionStart),
                        ImeText.Text.Substring(ImeText.SelectionStart, ImeText.SelectionLength),
                        ImeText.Text.Substring(ImeText.SelectionStart + ImeText.SelectionLength));
                }
                else
                {
                    int start = Math.Max(selection.Start - _maxTextToLoad, 0);
                    int end = Math.Min(selection.Start + _maxTextToLoad, textLen);
                    string text = textEditor.GetText(start, end);

                    _refTextPos = start;

                    if (ImeText.Text != text)
                    {
                        ImeText.Text = text;
                    }

                    UpdateSelectionInTextBox(selection.Start - start, 0);

                    LogD("loaded from cursor. Text: \n{0}|{1}", text.Substring(0, ImeText.SelectionStart), text.Substring(ImeText.SelectionStart));
                }
            }

            UpdateCursorFrame();
            CheckInterimSelectionChanged();
        }

        /// <summary>
        /// Calls Select only when the range differs, so an unchanged load raises no text-box
        /// selection event.
        /// </summary>
        private void UpdateSelectionInTextBox(int start, int length)
        {
            if (ImeText.SelectionStart != start || ImeText.SelectionLength != length)
            {
                LogD("selection changed to {0}-{1}", start, start + length);
                ImeText.Select(start, length);
            }
            else
            {
                LogD("selection not changed. Actual {0}-{1}", start, start + length);
            }
        }

        private void LogComposition(string eventName, TextCompositionEventArgs e, bool isFinalComposition)
        {
            var comp = e.TextComposition;
            if (comp is FrameworkTextComposition fComp)
            {
                if (isFinalComposition)
                {
                    LogD("{3} {0} {1}-{2}", fComp.Text, fComp.ResultOffset, fComp.ResultOffset + fComp.ResultLength, eventName);
                }
                else
                {
                    LogD("{3} {0} {1}-{2}", fComp.CompositionText, fComp.CompositionOffset, fComp.CompositionOffset + fComp.CompositionLength, eventName);
                }
            }
            else
            {
                if (isFinalComposition)
                {
                    LogD("{1} {0}", comp.Text, eventName);
                }
                else
                {
                    LogD("{1} {0}", comp.CompositionText, eventName);
                }
            }
        }


        /// <summary>
        /// Converts a text-box offset to document positions, leaving start and end at -1 when the
        /// length is negative or the offset exceeds _textLen. Example: offset 5, length 3,
        /// _refTextPos 150 and _textLen 1000 give 155-158.
        /// </summary>
        private void CalcStartEnd(int compositionOffset, int compositionLength, ref int start, ref int end)
        {
            if (compositionLength >= 0 && compositionOffset <= _textLen)
            {
                start = compositionOffset + _refTextPos;
                end = Math.Min(start + compositionLength, _textLen);
            }
        }


        /// <summary>
        /// A composition that starts in read-only mode or with no editor is marked handled so the
        /// text box does not go on to process it. While suppressed, the event passes through
        /// untouched.
        /// </summary>
        private void OnPreviewTextInputStart(object sender, TextCompositionEventArgs e)
        {
            LogComposition("Start", e, false);

            if (IsReadonly)
            {
                LogD("Readonly");
                e.Handled = true;
                return;
            }

            if (TextEditor == null)
            {
                LogD("No text editor");
                e.Handled = true;
                return;
            }

            if (_supressCompositionUpdatesUntilFinished)
            {
                LogD("Composition handling suppressed.");
                return;
            }


            var comp = e.TextComposition;
            _currentTextComposition = comp;

            if (comp != null)
            {
                int start = -1;
                int end = -1;
                if (comp is FrameworkTextComposition fComp)
                {
                    CalcStartEnd(fComp.CompositionOffset, fComp.CompositionLength, ref start, ref end);
                }

                StartComposition(comp.CompositionText, start, end);
                // Refreshes the cached length and selection after the edit, because ReplaceText
                // can change both.
                _textLen = TextEditor.GetTextLength();
                _lastSelectionInTextBox = Selection;
            }

            // The IME may have placed its caret inside the composition, so the text-box selection
            // is mirrored back into Selection.
            CheckForSelectionChange();
        }

        /// <summary>
        /// Same flow as the start handler, except a read-only control is not checked, the event is
        /// never marked handled, and the recorded composition range is kept so HandleComposition
        /// can replace it.
        /// </summary>
        private void OnPreviewTextInputUpdate(object sender, TextCompositionEventArgs e)
        {

            LogComposition("Update", e, false);

            if (_supressCompositionUpdatesUntilFinished)
            {
                LogD("Composition handling suppressed.");
                return;
            }

            if (TextEditor == null)
            {
                return;
            }
            

            var comp = e.TextComposition;
            _currentTextComposition = comp;
            

            if (comp != null)
            {
                int start = -1;
                int end = -1;
                if (comp is FrameworkTextComposition fComp)
                {
                    CalcStartEnd(fComp.CompositionOffset, fComp.CompositionLength, ref start, ref end);
                }

                UpdateComposition(comp.CompositionText, start, end);
                _textLen = TextEditor.GetTextLength();
                _lastSelectionInTextBox = Selection;
            }

            CheckForSelectionChange();

            return;
        }


        /// <summary>
        /// Commits the result text using the result offsets. The event is not marked handled, so
        /// the text box still receives the input.
        /// </summary>
        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            LogComposition("Finish", e, true);

            // Finish of a composition ended by ReloadTextFinishingComposition: the flag and range
            // are cleared, the editor gets an empty replacement with every position -1, and the
            // text window is reloaded.
            if (_supressCompositionUpdatesUntilFinished)
            {
                LogD("Composition handling suppressed.");
                _supressCompositionUpdatesUntilFinished = false;
                
                _currentTextComposition = null;

                _compositionStart = -1;
                _compositionEnd = -1;
                ReplaceRange(-1, -1, String.Empty, -1, -1);
                LoadTextInCursor();

                return;
            }

            if (TextEditor == null)
            {
                return;
            }

            try
            {
                var comp = e.TextComposition;
                _currentTextComposition = comp;

                if (comp != null)
                {
                    int start = -1;
                    int end = -1;
                    if (comp is FrameworkTextComposition fComp)
                    {
                        CalcStartEnd(fComp.ResultOffset, fComp.ResultLength, ref start, ref end);
                    }

                    FinishComposition(comp.Text, start, end);
                    _textLen = TextEditor.GetTextLength();
                    _lastSelectionInTextBox = Selection;
                }
            }
            finally
            {
                // Cleared even if the commit throws, so later loads are not blocked by a stale
                // composition.
                _currentTextComposition = null;
            }

            CheckInterimSelectionChanged();
        }

        private void ReplaceRange(int start, int end, string newText, int compositionStart, int compositionEnd)
        {
            LogD("ReplaceRange {0}-{1},\"{2}\", composition: {3}-{4}", start, end, newText, compositionStart,
                compositionEnd);

            TextEditor.ReplaceText(start, end, newText, compositionStart, compositionEnd);
        }

        /// <summary>
        /// Chooses the range to replace: an explicit document range from the event, then the
        /// recorded composition range when it is non-empty, and otherwise -1 positions. Example:
        /// start 155, end 158 and "abcd" during an update send ReplaceRange(155, 158, "abcd", 155,
        /// 159) and record 155-159 for the next update.
        /// </summary>
        private void HandleComposition(string compositionText, int start, int end, bool finish)
        {
            // A composition made only of the escape character (code 27) is ignored.
            if (compositionText.Length == 1 && (int)compositionText[0] == 27)
            {
                return;
            }

            // Edits can move Selection; the flag stops OnSelectionChanged from ending the
            // composition during ReplaceText.
            _suppressSelectionChangedEvents = true;
            try
            {
                int compSt = -1;
                int compEnd = -1;

                if (start >= 0 && end >= 0)
                {
                    if (finish == false)
                    {
                        compSt = start;
                        compEnd = start + compositionText.Length;
                    }

                    // Adding the skipped length extends the replacement over the selected text
                    // left out of the box. Example: a caret at box offset 50 with 450 skipped
                    // characters replaces 50-500.
                    ReplaceRange(start, end + _refTextSkippedTextLength, compositionText,
                        compSt, compEnd);
                    _refTextSkippedTextLength = 0;
                }
                else if (_compositionStart >= 0 && _compositionEnd >= 0 && _compositionStart < _compositionEnd)
                {
                    if (finish == false)
                    {
                        compSt = _compositionStart;
                        compEnd = _compositionStart + compositionText.Length;
                    }

                    ReplaceRange(_compositionStart, _compositionEnd, compositionText, compSt, compEnd);
                }
                else
                {
                    // Without any known range the editor receives -1 positions, while
                    // Selection.Start is recorded as the composition start for later updates.
                    if (finish == false)
                    {
                        compSt = Selection.Start;
                        compEnd = compSt + compositionText.Length;
                    }

                    ReplaceRange(-1, -1, compositionText, -1, -1);
                }

                // A finish stores -1 for both ends, so the next composition starts without a
                // recorded range.
                _compositionStart = compSt;
                _compositionEnd = compEnd;
            }
            finally
            {
                _suppressSelectionChangedEvents = false;

                if (finish)
                {
                    UpdateCursorFrame();
                }
            }
        }

        private void StartComposition(string compositionText, int start, int end)
        {
            // The range is cleared first so a new composition never reuses the previous one's
            // positions.
            _compositionStart = -1;
            _compositionEnd = -1;
            HandleComposition(compositionText, start, end, false);
        }

        private void UpdateComposition(string newCompositionText, int start, int end)
        {
            HandleComposition(newCompositionText, start, end, false);
        }

        private void FinishComposition(string newCompositionText, int start, int end)
        {
            HandleComposition(newCompositionText, start, end, true);
        }

        private bool _lastInterimSelection = false;

        /// <summary>
        /// While the text box reports an interim selection, the frame widens to the control's
        /// Width, at least the caret width; it returns to the caret width when the interim state
        /// ends.
        /// </summary>
        private void CheckInterimSelectionChanged()
        {
            var interimSelection = IsInterimSelectionInTextBox(ImeText);
            if (interimSelection != _lastInterimSelection)
            {
                if (interimSelection)
                {
                    CursorFrame.Width = Math.Max(Width, SystemParameters.CaretWidth);
                }
                else
                {
                    CursorFrame.Width = SystemParameters.CaretWidth;
                }

                _lastInterimSelection = interimSelection;
            }
        }


        /// <summary>
        /// Reads the text box's Selection property and that object's IsInterimSelection property by
        /// reflection, caching both PropertyInfo objects per instance. Any failure or missing
        /// property gives false.
        /// </summary>
        private bool IsInterimSelectionInTextBox(TextBox textBox)
        {
            try
            {
                if (_selectionProperty == null)
                {
                    const BindingFlags bindingAttr = BindingFlags.Instance |
                                                     BindingFlags.NonPublic | BindingFlags.Public |
                                                     BindingFlags.Static | BindingFlags.GetProperty;
                    _selectionProperty = textBox.GetType().GetProperty("Selection", bindingAttr);
                }

                if (_selectionProperty != null)
                {
                    object value = _selectionProperty.GetValue(textBox, null);
                    if (value != null)
                    {
                        if (_interimSelectionProperty == null)
                        {
                            const BindingFlags bindingAttr = BindingFlags.Instance |
                                                             BindingFlags.NonPublic | BindingFlags.Public |
                                                             BindingFlags.Static | BindingFlags.GetProperty;
                            _interimSelectionProperty = value.GetType().GetProperty("IsInterimSelection", bindingAttr);
                        }

                        if (_interimSelectionProperty != null)
                        {
                            return Convert.ToBoolean(_interimSelectionProperty.GetValue(value, null));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        private PropertyInfo _selectionProperty;

        private PropertyInfo _interimSelectionProperty;


        /// <summary>
        /// Builds an ImmTests for this control and awaits the selected group; on completion
        /// GaldeTix shows a success message naming the group, or all tests.
        /// </summary>
        private async void RunTests_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            await RunTestsInGroup();
        }
        
        private async void RunTestsGroup_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            if (e.Parameter is ImmTestGroup group)
            {
                await RunTestsInGroup(group);
            }
        }

        private async Task RunTestsInGroup(ImmTestGroup group = ImmTestGroup.All)
        {
            try
            {
                ImmTests tests = new ImmTests(this);
                await tests.Run(group);

                GaldeTix.Show(group == ImmTestGroup.All ? "All tests finished successfully." : $"{group} tests finished successfully.");
            }
            catch (ImmTests.ImmTestFailedException)
            {
                // handled in tests 
            }
        }

        private void ForTesting_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Each input-switch handler awaits ImmTests and marks the command handled only when the
        /// switch returns true; a missing-language exception is swallowed.
        /// </summary>
        private async void ChangeInputToHiragana_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ImmTests tests = new ImmTests(this);
                if (await tests.SwitchToHiragana())
                {
                    e.Handled = true;
                }
            }
            catch (ImmTests.ImmLanguageNotInstalledException)
            {
                // just skip change to hiragana
            }
        }

        private async void ChangeInputToHan_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ImmTests tests = new ImmTests(this);
                if (await tests.SwitchToHan())
                {
                    e.Handled = true;
                }
            }
            catch (ImmTests.ImmLanguageNotInstalledException)
            {
                // just skip change to han
            }
        }

        private async void ChangeInputToChinese_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ImmTests tests = new ImmTests(this);
                if (await tests.SwitchToChinese())
                {
                    e.Handled = true;
                }
            }
            catch (ImmTests.ImmLanguageNotInstalledException)
            {
                // just skip change to chinese
            }
        }

        private async void ChangeInputToPolish_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ImmTests tests = new ImmTests(this);
                if (await tests.SwitchToPolish())
                {
                    e.Handled = true;
                }
            }
            catch (ImmTests.ImmLanguageNotInstalledException)
            {
                // just skip change to polish
            }
        }

        /// <summary>
        /// Only null, a solid color with zero alpha and the shared Transparent brush count as
        /// non-opaque. Gradients, image brushes and partly transparent solids all count as opaque.
        /// </summary>
        private static bool IsOpaque(Brush brush)
        {
            if (brush == null)
            {
                return false;
            }

            if (brush is SolidColorBrush sb)
            {
                if (sb.Color.A == 0)
                {
                    return false;
                }
            }

            if (brush == Brushes.Transparent)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Climbs the visual tree to the first Panel or non-Window Control with an opaque
        /// background. A Window is returned whatever its background, and null results when the tree
        /// ends first.
        /// </summary>
        private static FrameworkElement FindFirstOpaqueParent(FrameworkElement element)
        {
            FrameworkElement fe = element;
            while (fe != null)
            {
                if (fe is Panel pl)
                {
                    if (IsOpaque(pl.Background))
                    {
                        return fe;
                    }
                }
                else if (fe is Control c && !(fe is Window))
                {
                    if (IsOpaque(c.Background))
                    {
                        return fe;
                    }
                }
                else if (fe is Window)
                {
                    return fe;
                }

                fe = VisualTreeHelper.GetParent(fe) as FrameworkElement;
            }

            return null;
        }

        /// <summary>
        /// Starts at this control's visual parent, so the control's own marker is never checked;
        /// returns null when no ancestor has IsCursorContainer set to true.
        /// </summary>
        private FrameworkElement FindCursorCanvas()
        {
            DependencyObject dependencyObject = this;

            while (dependencyObject != null)
            {
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
                if (dependencyObject is FrameworkElement fe)
                {
                    if (GetIsCursorContainer(fe) == true)
                    {
                        return FindFirstOpaqueParent(fe);
                    }
                }
            }

            return null;
        }

        private FrameworkElement _canvas;
        private UpdateCursorImageData _updateCursorImageData;

        /// <summary>
        /// Cached capture resources reused across image refreshes: a VisualBrush over the canvas, a
        /// render target, a pixel buffer and the output ImageBrush.
        /// </summary>
        internal class UpdateCursorImageData
        {
            public VisualBrush Brush;

            public RenderTargetBitmap Background;

            public ImageBrush Img;

            private Size _cursorSize;

            private byte[] _pixels;

            private BitmapSource _bmp;

            private double _rotateDegrees;

            /// <summary>
            /// The cache is rebuilt when pixel width, height or rotation changes and the new height
            /// is positive. DPI is not part of the key, so a DPI change with the same pixel size
            /// keeps the old bitmaps.
            /// </summary>
            public static void CreateUpdateCursorImageData(ref UpdateCursorImageData updateCursorImageData, int width,
                int height, float dpi, double rotateDegrees)
            {
                if (updateCursorImageData != null)
                {
                    if (updateCursorImageData._cursorSize.Width != width ||
                        updateCursorImageData._cursorSize.Height != height ||
                        updateCursorImageData._rotateDegrees != rotateDegrees)
                    {
                        if (height > 0)
                        {
                            updateCursorImageData = null;
                        }
                    }
                }

                if (updateCursorImageData == null)
                {
                    updateCursorImageData = new UpdateCursorImageData();
                    updateCursorImageData.Brush = new VisualBrush();
                    updateCursorImageData.Brush.AlignmentX = AlignmentX.Left;
                    updateCursorImageData.Brush.AlignmentY = AlignmentY.Top;
                    updateCursorImageData.Brush.Stretch = Stretch.Fill;
                    updateCursorImageData.Brush.TileMode = TileMode.None;
                    updateCursorImageData.Brush.ViewboxUnits = BrushMappingMode.Absolute;
                    updateCursorImageData.Brush.ViewportUnits = BrushMappingMode.Absolute;

                    updateCursorImageData._cursorSize = new Size(width, height);
                    updateCursorImageData._rotateDegrees = rotateDegrees;

                    updateCursorImageData.InitBitmaps(width, height, dpi);
                }
            }

            /// <summary>
            /// The byte buffer holds four bytes per pixel, matching the Pbgra32 render target.
            /// </summary>
            public void InitBitmaps(int pixW, int pixH, double dpi)
            {
                Background = new RenderTargetBitmap(pixW, pixH, dpi, dpi, PixelFormats.Pbgra32);
                _pixels = new byte[pixW * pixH * 4];
                Img = new ImageBrush();
            }

            /// <summary>
            /// Copies the rendered pixels, maps each to pure black or white, and builds the result
            /// bitmap. Stride is pixelWidth times 32 bits over 8, so a 2-pixel-wide caret uses 8
            /// bytes per row.
            /// </summary>
            public void ProcessPixels(int pixelWidth, int pixelHeight, float dpi, out string cursorColorHex)
            {
                Background.CopyPixels(new Int32Rect(0, 0, pixelWidth, pixelHeight), _pixels,
                    pixelWidth * Background.Format.BitsPerPixel / 8, 0);

                int blackCount = 0;
                int whiteCount = 0;

                const int pixelSize = 4;
                
                for (int i = 0; i < pixelWidth * pixelHeight; i++)
                {
                    // BGRA
                    
                    byte b = _pixels[i * pixelSize];
                    byte g = _pixels[i * pixelSize + 1];
                    byte r = _pixels[i * pixelSize + 2];
                    byte a = _pixels[i * pixelSize + 3];

                    // Rec. 601 luma
                    double lum = 255 - (0.299 * r + 0.587 * g + 0.114 * b);
                    // Luminance is inverted before the threshold: a white pixel gives 255 - 255 =
                    // 0 and becomes black, and a black pixel gives 255 and becomes white. Pixels
                    // with alpha under 15 count as black.
                    if (lum < 127 || a < 15)
                    {
                        lum = 0;
                        blackCount++;
                    }
                    else
                    {
                        lum = 255;
                        whiteCount++;
                    }

                    a = 255;

                    _pixels[i * pixelSize] = (byte)lum;
                    _pixels[i * pixelSize + 1] = (byte)lum;
                    _pixels[i * pixelSize + 2] = (byte)lum;
                    _pixels[i * pixelSize + 3] = a;
                }

                _bmp = BitmapSource.Create(pixelWidth, pixelHeight,
                    dpi,
                    dpi, PixelFormats.Bgra32, null, _pixels, pixelWidth * 4);

                Img.ImageSource = _bmp;

                // Ties go to black; the chosen color is the majority of the thresholded pixels.
                if (blackCount >= whiteCount)
                {
                    cursorColorHex = "000000";
                }
                else
                {
                    cursorColorHex = "FFFFFF";
                }
            }
        }

        /// <summary>
        /// Captures the canvas area behind the caret into a bitmap and derives CursorImage and
        /// CursorColorHex from it. Example: a caret 1 unit wide and 20 high at 144 DPI gives 2 by
        /// 30 pixels, and the render size returns to 1.333 by 20 units.
        /// </summary>
        private void UpdateCursorImage()
        {
            if (!IsCursorFrameVisible)
            {
                return;
            }

            if (_canvas == null)
            {
                return;
            }

            // The caret rectangle in canvas coordinates becomes the brush Viewbox, selecting the
            // part of the canvas that lies behind the caret.
            Point start = TranslatePoint(new Point(0, 0), _canvas);
            Vector size = new Vector(SystemParameters.CaretWidth, ActualHeight);
            Rect cursorRect = new Rect(start, size);

            float dpi = UIHelper.GetCurrentDPI();

            int pixelWidth = (int)Math.Ceiling(cursorRect.Width * dpi / 96);
            int pixelHeight = (int)Math.Ceiling(cursorRect.Height * dpi / 96);

            if (pixelHeight <= 0 || pixelWidth <= 0)
            {
                return;
            }

            
            double angle = GetAngleFromUI(this);
            // Converts GetAngleFromUI's negated radians back to degrees with the original sign:
            // -π/2 becomes 90. Angles within 0.001 stay as tiny radian values and take the
            // unrotated path.
            if (Math.Abs(angle) > 0.001)
            {
                angle *= -180 / Math.PI;
            }
            UpdateCursorImageData.CreateUpdateCursorImageData(ref _updateCursorImageData, pixelWidth, pixelHeight, dpi, angle);
            _updateCursorImageData.Brush.Visual = _canvas;

            double renderTargetBitmapW = pixelWidth / dpi * 96;
            double renderTargetBitmapH = pixelHeight / dpi * 96;


            Rectangle imageElem = new Rectangle();
                
            
            // Rotated path: the brush takes the axis-aligned bounds of the rotated caret and
            // rotates the content back by -angle before drawing.
            if (Math.Abs(angle) > 0.001)
            {
                // The cursor is rotated
                Rect rotatedBoundingRect = GetRotatedCursorBoundingRect(new Rect(0, 0, renderTargetBitmapW, renderTargetBitmapH), angle);
                double brushViewboxX = rotatedBoundingRect.Left;
                double brushViewboxY = rotatedBoundingRect.Top;

                cursorRect.Width = rotatedBoundingRect.Width;
                cursorRect.Height = rotatedBoundingRect.Height;
                cursorRect.Offset(brushViewboxX, brushViewboxY);

                _updateCursorImageData.Brush.Viewbox = cursorRect;
                _updateCursorImageData.Brush.Viewport =
                    new Rect(brushViewboxX, brushViewboxY, cursorRect.Size.Width, cursorRect.Size.Height);

                _updateCursorImageData.Brush.Transform = new RotateTransform(-angle);

                imageElem.Fill = _updateCursorImageData.Brush;
                imageElem.Arrange(new Rect(0, 0, renderTargetBitmapW, renderTargetBitmapH));
            }
            else
            {
                cursorRect.Width = renderTargetBitmapW;

                cursorRect.Height = renderTargetBitmapH;
                _updateCursorImageData.Brush.Viewbox = cursorRect;
                _updateCursorImageData.Brush.Viewport = new Rect(cursorRect.Size);

                _updateCursorImageData.Brush.Transform = null;

                imageElem.Fill = _updateCursorImageData.Brush;
                imageElem.Arrange(_updateCursorImageData.Brush.Viewport);
            }

            // The frame is hidden during capture so the caret does not appear in its own
            // background. When it was not visible, the previous bitmap is kept and only
            // reprocessed.
            var visibility = CursorFrame.Visibility;
            CursorFrame.Visibility = Visibility.Hidden;
            if (visibility == Visibility.Visible)
            {
                _updateCursorImageData.Background.Clear();
                _updateCursorImageData.Background.Render(imageElem);
            }

            CursorFrame.Visibility = visibility;

            _updateCursorImageData.ProcessPixels(pixelWidth, pixelHeight, dpi, out string cursorColorHex);
            CursorColorHex = cursorColorHex;
            CursorImage = _updateCursorImageData.Img;
            // Pushes the new brush to the source of a binding on CursorImage, if one exists.
            GetBindingExpression(CursorImageProperty)?.UpdateSource();
        }

        /// <summary>
        /// Axis-aligned bounds of the rectangle rotated about its origin; the null pen adds no
        /// stroke width. Example: 0,0,2,20 rotated 90 degrees gives X from -20 to 0 and Y from 0 to
        /// 2.
        /// </summary>
        private Rect GetRotatedCursorBoundingRect(Rect cursor, double angle)
        {
            var rectangle = new RectangleGeometry(cursor) {Transform = new RotateTransform(angle)};
            return rectangle.GetRenderBounds(new Pen(null, 0));
        }
    }
}
