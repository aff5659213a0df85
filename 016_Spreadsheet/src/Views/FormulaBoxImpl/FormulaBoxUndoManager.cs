using System.Collections.Generic;

namespace Spreadsheet.Views.FormulaBoxImpl
{
    /// <summary>
    /// Maintains undo/redo state for a set of FormulaBoxBase objects.
    /// </summary>
    public static class FormulaBoxUndoManager
    {
        /// <summary>
        /// Holds each registered box strongly until UnRegister is called, so a box that is never
        /// unregistered stays alive along with its handlers.
        /// </summary>
        private static readonly Dictionary<FormulaBoxBase, FormulaBoxUndoImpl> _formulaBoxes = new Dictionary<FormulaBoxBase, FormulaBoxUndoImpl>();

        /// <summary>
        /// Registers a new formula box with the undo/redo manager.
        /// </summary>
        /// <remarks>
        /// After registering the box, it will undergo undo/redo events as it is edited.
        /// </remarks>
        /// <param name="fb">The FormulaBox to register.</param>
        public static void Register(FormulaBoxBase fb)
        {
            // A second registration is ignored, so the handlers are never attached twice and the
            // existing history is kept.
            if (!_formulaBoxes.ContainsKey(fb))
            {
                var u = new FormulaBoxUndoImpl();
                u.Attach(fb);
                _formulaBoxes[fb] = u;
            }
        }

        /// <summary>
        /// Unregisters a formula box from the undo/redo manager.
        /// </summary>
        /// <remarks>
        /// After unregistering, undo/redo events will no longer cause the edit box contents to change.
        /// Call Register to restart undo/redo features.
        /// </remarks>
        /// <param name="fb">The FormulaBox to unregister.</param>
        public static void UnRegister(FormulaBoxBase fb)
        {
            // Detaching before removal stops the box from feeding an entry that is no longer
            // stored.
            if (_formulaBoxes.ContainsKey(fb))
            {
                _formulaBoxes[fb].Detach(fb);
                _formulaBoxes.Remove(fb);
            }
        }

        /// <summary>
        /// Enables or disables the undo/redo facility for all FormulaBoxBase objects.
        /// </summary>
        /// <remarks>
        /// The TextChanged events are ignored when the feature is disabled for the FormulaBox.
        /// If you enable the undo features, ensure that ResetUndo has been called for every FormulaBox.
        /// </remarks>
        /// <param name="isEnabled">Whether to enable undo/redo or disable it.</param>
        public static void EnableUndo(bool isEnabled)
        {
            // Applies only to boxes registered now; boxes registered later start enabled.
            foreach (var fb in _formulaBoxes)
                fb.Value.Enable(fb.Key, isEnabled);
        }

        /// <summary>
        /// Resets the undo buffers and clears the stored string for all FormulaBoxes.
        /// </summary>
        // This should be called when the content of the formula boxes is set programatically.
        public static void ResetUndo()
        {
            // Clears history and the stored XAML for every box, so the next edit's change is
            // measured from an empty string.
            foreach (var fb in _formulaBoxes)
                fb.Value.Reset(fb.Key);
        }

        public static void BeginUndoSession()
        {
            foreach (var fb in _formulaBoxes)
                fb.Value.BeginUndoSession(fb.Key);
        }

        public static void BeginUndoSession(FormulaBoxBase fb)
        {
            // The per-box methods index the dictionary directly and throw KeyNotFoundException for
            // an unregistered box.
            _formulaBoxes[fb].BeginUndoSession(fb);
        }

        /// <summary>
        /// Enables or disables the undo/redo facility for a FormulaBox.
        /// </summary>
        /// <remarks>
        /// The TextChanged events are ignored when the feature is disabled.
        /// If you enable the undo features, ensure that ResetUndo has been called.
        /// </remarks>
        /// <param name="fb">The FormulaBox whose undo state is to be manipulated.</param>
        /// <param name="isEnabled">Whether to enable undo/redo or disable it.</param>
        /// <returns>The previous enabled state.</returns>
        public static bool EnableUndo(FormulaBoxBase fb, bool isEnabled)
        {
            // Returns the previous enabled state so the caller can restore it after a programmatic
            // change.
            return _formulaBoxes[fb].Enable(fb, isEnabled);
        }

        /// <summary>
        /// Resets the Undo/Redo buffers for a FormulaBox and clears the stored string.
        /// </summary>
        /// <remarks>
        /// Call this function after setting the contents of a FormulaBox programatically.
        /// </remarks>
        /// <param name="fb">The FormulaBox to be manipulated.</param>
        public static void ResetUndo(FormulaBoxBase fb)
        {
            _formulaBoxes[fb].Reset(fb);
        }

        /// <summary>
        /// Performs an undo for a given FormulaBox.
        /// </summary>
        /// <param name="fb">The FormulaBox whose contents are to be manipulated.</param>
        public static void Undo(FormulaBoxBase fb)
        {
            _formulaBoxes[fb].Undo(fb);
        }

        /// <summary>
        /// Tests whether an undo operation can proceed.
        /// </summary>
        /// <returns>A value indicating whether an undo can be performed.</returns>
        public static bool CanUndo(FormulaBoxBase fb)
        {
            // Requires prior registration, like the other per-box calls.
            return _formulaBoxes[fb].CanUndo;
        }

        /// <summary>
        /// Performs a redo on a FormulaBox.
        /// </summary>
        /// <param name="fb">The FormulaBox whose contents are to be manipulated.</param>
        public static void Redo(FormulaBoxBase fb)
        {
            _formulaBoxes[fb].Redo(fb);
        }

        /// <summary>
        /// Tests whether an redo can proceed.
        /// </summary>
        /// <returns>A value indicating whether an redo can be performed.</returns>
        public static bool CanRedo(FormulaBoxBase fb)
        {
            return _formulaBoxes[fb].CanRedo;
        }
    }
}
