using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using QuareFen.Logging;

namespace MiraLor.Input
{
    /// <summary>
    /// The keyboard-input checks of the IME cursor, run from its debug commands, and the switches of
    /// the input language that those commands offer. A test switches to its input language, types
    /// its keys into the cursor as key presses (so the layout and the IME translate them), and checks
    /// that the text composed in the cursor's text box is what reached the document's editor; the
    /// typed text is then removed again. A failed test is shown and ends the run with
    /// <see cref="ImmTestFailedException"/>; a test whose language is not installed is skipped.
    /// </summary>
    internal class ImmTests
    {
        public class ImmTestFailedException : Exception
        {
            public ImmTestFailedException(string message) : base(message)
            {
            }
        }

        public class ImmLanguageNotInstalledException : Exception
        {
            public ImmLanguageNotInstalledException(string language) : base($"No input language '{language}' is installed.")
            {
            }
        }

        private sealed class ImmTest
        {
            public ImmTest(string id, ImmTestGroup group, string language, ImeConversionModeValues mode, bool shift, params Key[] keys)
            {
                Id = id;
                Group = group;
                Language = language;
                Mode = mode;
                Shift = shift;
                Keys = keys;
            }

            public string Id { get; }
            public ImmTestGroup Group { get; }
            public string Language { get; }
            public ImeConversionModeValues Mode { get; }
            public bool Shift { get; }
            public Key[] Keys { get; }
        }

        private const ImeConversionModeValues Direct = ImeConversionModeValues.Alphanumeric;
        private const ImeConversionModeValues Native = ImeConversionModeValues.Native;
        private const ImeConversionModeValues Hiragana = ImeConversionModeValues.Native | ImeConversionModeValues.FullShape;

        private static readonly Key[] OemKeys =
        {
            Key.OemSemicolon, Key.OemQuotes, Key.OemComma, Key.OemPeriod, Key.OemQuestion,
            Key.OemOpenBrackets, Key.OemCloseBrackets, Key.OemPipe, Key.OemMinus, Key.OemPlus, Key.OemTilde
        };

        // 01: the OEM keys; 02: the OEM keys with Shift; 05: letters composed by the IME and committed.
        private static readonly ImmTest[] Tests =
        {
            new ImmTest("ENG-OEM-TEST-01", ImmTestGroup.English, "en", Direct, false, OemKeys),
            new ImmTest("BG-OEM-TEST-01", ImmTestGroup.Bulgarian, "bg", Direct, false, OemKeys),
            new ImmTest("BG-OEM-TEST-02", ImmTestGroup.Bulgarian, "bg", Direct, true, OemKeys),
            new ImmTest("JPN-OEM-TEST-01", ImmTestGroup.Japanese, "ja", Hiragana, false, OemKeys.Concat(new[] { Key.Enter }).ToArray()),
            new ImmTest("JPN-OEM-TEST-02", ImmTestGroup.Japanese, "ja", Hiragana, true, OemKeys.Concat(new[] { Key.Enter }).ToArray()),
            new ImmTest("JPN-OEM-TEST-05", ImmTestGroup.Japanese, "ja", Hiragana, false, Key.K, Key.A, Key.N, Key.A, Key.Space, Key.Enter),
            new ImmTest("CHT-OEM-TEST-01", ImmTestGroup.ChineseTraditional, "zh", Native, false, OemKeys.Concat(new[] { Key.Enter }).ToArray()),
            new ImmTest("CHT-OEM-TEST-02", ImmTestGroup.ChineseTraditional, "zh", Native, true, OemKeys.Concat(new[] { Key.Enter }).ToArray()),
            new ImmTest("KRN-OEM-TEST-01", ImmTestGroup.Korean, "ko", Native, false, OemKeys),
            new ImmTest("KRN-OEM-TEST-05", ImmTestGroup.Korean, "ko", Native, false, Key.G, Key.K, Key.S, Key.Space),
        };

        private readonly IMECursor cursor;

        public ImmTests(IMECursor cursor)
        {
            this.cursor = cursor;
        }

        public Task<bool> SwitchToHiragana() => SwitchTo("ja", Hiragana);

        public Task<bool> SwitchToHan() => SwitchTo("ko", Native);

        public Task<bool> SwitchToChinese() => SwitchTo("zh", Native);

        public Task<bool> SwitchToPolish() => SwitchTo("pl", Direct);

        public async Task Run(ImmTestGroup group)
        {
            if (group == ImmTestGroup.All || group == ImmTestGroup.CursorVisibility)
            {
                await RunCursorVisibilityTest();
            }

            foreach (ImmTest test in Tests.Where(t => group == ImmTestGroup.All || t.Group == group))
            {
                try
                {
                    await SwitchTo(test.Language, test.Mode);
                }
                catch (ImmLanguageNotInstalledException ex)
                {
                    Log.WriteRelease(nameof(ImmTests), "{0} skipped: {1}", test.Id, ex.Message);
                    continue;
                }

                await RunTypingTest(test);
            }
        }

        /// <summary>CURSOR-VISIBILITY-TEST-01: the focused cursor shows its caret frame.</summary>
        private async Task RunCursorVisibilityTest()
        {
            cursor.Focus();
            await Task.Delay(200);
            if (!cursor.ImeText.IsKeyboardFocused || !cursor.CursorFrameVisible)
            {
                Fail("CURSOR-VISIBILITY-TEST-01", "the focused cursor does not show its caret.");
            }
        }

        private async Task RunTypingTest(ImmTest test)
        {
            ITextEditor editor = cursor.TextEditor;
            if (editor == null)
            {
                Fail(test.Id, "no document editor is attached to the cursor.");
            }

            cursor.Focus();
            int lengthBefore = editor.GetTextLength();
            int start = cursor.ImeText.SelectionStart;
            int boxLengthBefore = cursor.ImeText.Text.Length;
            int documentStart = Math.Max(cursor.Selection.Start, 0);

            foreach (Key key in test.Keys)
            {
                PressKey(key, test.Shift && key != Key.Enter && key != Key.Space);
                await Task.Delay(50);
            }

            cursor.CompleteComposition();
            await Task.Delay(300);

            int typedLength = editor.GetTextLength() - lengthBefore;
            string inDocument = typedLength > 0 ? editor.GetText(documentStart, documentStart + typedLength) : string.Empty;
            int boxTypedLength = cursor.ImeText.Text.Length - boxLengthBefore;
            string inTextBox = boxTypedLength > 0 && start + boxTypedLength <= cursor.ImeText.Text.Length
                ? cursor.ImeText.Text.Substring(start, boxTypedLength)
                : string.Empty;

            if (typedLength > 0)
            {
                editor.ReplaceText(documentStart, documentStart + typedLength, string.Empty, -1, -1);
            }

            if (typedLength <= 0)
            {
                Fail(test.Id, "the typed keys gave no text in the document.");
            }

            if (inDocument != inTextBox)
            {
                Fail(test.Id, $"the document received \"{inDocument}\" where the input composed \"{inTextBox}\".");
            }
        }

        /// <summary>
        /// Makes the first installed input language of the given two-letter name current and sets
        /// the IME's conversion mode; true when the language is current afterwards.
        /// </summary>
        private async Task<bool> SwitchTo(string twoLetterLanguage, ImeConversionModeValues mode)
        {
            CultureInfo language = InputLanguageManager.Current.AvailableInputLanguages?.OfType<CultureInfo>()
                .FirstOrDefault(c => c.TwoLetterISOLanguageName == twoLetterLanguage);
            if (language == null)
            {
                throw new ImmLanguageNotInstalledException(twoLetterLanguage);
            }

            cursor.Focus();
            InputLanguageManager.Current.CurrentInputLanguage = language;
            await Task.Delay(100);
            InputMethod.Current.ImeState = mode == Direct ? InputMethodState.Off : InputMethodState.On;
            InputMethod.Current.ImeConversionMode = mode;
            return Equals(InputLanguageManager.Current.CurrentInputLanguage, language);
        }

        private static void Fail(string testId, string reason)
        {
            string message = $"{testId} failed: {reason}";
            Log.WriteError(nameof(ImmTests), message);
            GaldeTix.Show(message);
            throw new ImmTestFailedException(message);
        }

        private const int InputKeyboard = 1;
        private const uint KeyEventKeyUp = 0x0002;

        [StructLayout(LayoutKind.Sequential)]
        private struct KeyboardInput
        {
            public ushort VirtualKey;
            public ushort ScanCode;
            public uint Flags;
            public uint Time;
            public IntPtr ExtraInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct NativeInput
        {
            public int Type;
            public KeyboardInput Keyboard;
            // The native INPUT is a union sized by its mouse member.
            public long Padding;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint SendInput(uint count, NativeInput[] inputs, int size);

        private static void PressKey(Key key, bool shift)
        {
            ushort virtualKey = (ushort)KeyInterop.VirtualKeyFromKey(key);
            ushort shiftKey = (ushort)KeyInterop.VirtualKeyFromKey(Key.LeftShift);
            NativeInput[] inputs = shift
                ? new[] { KeyInput(shiftKey, 0), KeyInput(virtualKey, 0), KeyInput(virtualKey, KeyEventKeyUp), KeyInput(shiftKey, KeyEventKeyUp) }
                : new[] { KeyInput(virtualKey, 0), KeyInput(virtualKey, KeyEventKeyUp) };
            SendInput((uint)inputs.Length, inputs, Marshal.SizeOf(typeof(NativeInput)));
        }

        private static NativeInput KeyInput(ushort virtualKey, uint flags)
        {
            return new NativeInput { Type = InputKeyboard, Keyboard = new KeyboardInput { VirtualKey = virtualKey, Flags = flags } };
        }
    }
}
