using System;
using System.Collections.Generic;
using System.Windows.Input;
using WordApp;
using Xunit;

namespace OfficeSuite.Tests.WordProcessor
{
    /// <summary>
    /// The page view's text direction keys (001's TextDirectionSwitcher): Ctrl with the right Shift sets the paragraph
    /// right to left, Ctrl with the left Shift left to right, on the Shift's release; a chord with another key, or with
    /// both Shifts down, changes nothing.
    /// </summary>
    public class TextDirectionSwitcherTests
    {
        private sealed class RecordingCommand : ICommand
        {
            public List<object> Executed { get; } = new List<object>();

            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter) => true;

            public void Execute(object parameter) => Executed.Add(parameter);
        }

        private static void Chord(TextDirectionSwitcher switcher, Key shift, Key other = Key.None, Key heldShift = Key.None)
        {
            switcher.OnKeyDown(Key.LeftCtrl);
            switcher.OnKeyDown(shift);
            if (other != Key.None)
                switcher.OnKeyDown(other);
            switcher.OnKeyUp(shift, ModifierKeys.Control, key => key == Key.LeftCtrl || key == heldShift);
            switcher.OnKeyUp(Key.LeftCtrl, ModifierKeys.None, key => false);
        }

        [Fact]
        public void CtrlWithTheRightShiftSetsRightToLeftAndWithTheLeftShiftLeftToRight()
        {
            var command = new RecordingCommand();
            var switcher = new TextDirectionSwitcher { RightToLeftCommand = command };

            Chord(switcher, Key.RightShift);
            Chord(switcher, Key.LeftShift);

            Assert.Equal(new object[] { true, false }, command.Executed);
        }

        [Fact]
        public void AChordWithAnotherKeyOrBothShiftsChangesNothingUntilAllKeysAreReleased()
        {
            var command = new RecordingCommand();
            var switcher = new TextDirectionSwitcher { RightToLeftCommand = command };

            Chord(switcher, Key.RightShift, other: Key.A);
            Chord(switcher, Key.RightShift, heldShift: Key.LeftShift);
            Assert.Empty(command.Executed);

            Chord(switcher, Key.LeftShift);
            Assert.Equal(new object[] { false }, command.Executed);
        }
    }
}
