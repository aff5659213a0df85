using System;

namespace PDF
{
    /// <summary>
    /// Represents list of actions, i.e. /A action and /AA array of actions.
    /// </summary>
    public class ActionSequence : IDisposable
    {
        /// <summary>
        /// The action and the actions that follow it (its /Next chain) as one sequence of the document's actions; a
        /// null action gives an empty sequence.
        /// </summary>
        public unsafe ActionSequence(Document document, Action action)
        {
            mDocument = document;
            // The same 24-byte block that Release destroys and frees.
            CPdfActionSequence* sequence = (CPdfActionSequence*)Module1.@new(24ul);
            if (sequence != null)
            {
                m_pActionSequence = Module1.ActionSequenceConstruct(sequence);
                Error.ThrowIfError(Module1.ActionSequenceLoad(m_pActionSequence, document.PdfDocument(), action != null ? action.PdfAction : null));
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The number of actions in the sequence.
        /// </summary>
        public unsafe int Count()
        {
            int count = (int)Module1.ActionSequenceGetCount(m_pActionSequence);
            GC.KeepAlive(this);
            return count;
        }

        /// <summary>
        /// The action at the index, as the wrapper class of its type.
        /// </summary>
        public unsafe Action GetAction(int index)
        {
            CPdfAction* action = Module1.ActionSequenceGetAction(m_pActionSequence, (ulong)index);
            GC.KeepAlive(this);
            return Action.FromNative(action);
        }

        /// <summary>
        /// Releases SDK object.
        /// </summary>
        private unsafe void Release()
        {
            // Copies the field to a local so it is read once; the field is nulled afterwards, so
            // repeat calls do nothing.
            CPdfActionSequence* tmpPtr = m_pActionSequence;
            if (tmpPtr != null)
            {
                // The native destructor runs before the 24-byte block is freed; the size must
                // match the native allocation.
                Module1.ActionSequenceDestroy(tmpPtr);
                Module1.delete(tmpPtr, 24ul);
            }
            // Clearing the pointer makes Dispose idempotent and turns later use into a null
            // pointer.
            m_pActionSequence = null;
        }

        /// <summary>
        /// Dispose this object and its unmanaged resources.
        /// </summary>
        /// <param name="disposing">Determines whether to dispose it (when called from IDispose) or to call superclass Dispose().</param>
        protected virtual void Dispose(bool disposing)
        {
            Release();
        }

        /// <summary>
        /// Dispose this object and its unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Releases the native sequence, then suppresses finalization so it is not released
            // twice.
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Appends an action. It is necessary to manually set trigger type before marking it as finished.
        /// </summary>
        /// <param name="action">Action object to be appended.</param>
        [CLSCompliant(false)]
        public unsafe void AddAction(Action action)
        {
            // The trailing false is passed to the native add unchanged; a failure code becomes an
            // exception.
            Error.ThrowIfError(Module1.ActionSequenceAddAction(m_pActionSequence, action.PdfAction, false));
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Inserts an action. It is necessary to manually set trigger type before marking it as finished.
        /// </summary>
        /// <param name="index">Index of the position where the action will be put.</param>
        /// <param name="action">Action object to be inserted.</param>
        [CLSCompliant(false)]
        public unsafe void InsertAction( int index, Action action )
        {
            // A negative index becomes a very large ulong after the cast, so bounds checks are
            // left to the native side.
            Error.ThrowIfError(Module1.ActionSequenceInsertAction(m_pActionSequence, (ulong)index, action.PdfAction));
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Removes an action at the specified position.
        /// </summary>
        /// <param name="index">Index of the action to be removed.</param>
        [CLSCompliant(false)]
        public unsafe void RemoveAction(int index)
        {
            // The native result is checked here, so an index out of range throws at this
            // level.
            Error.ThrowIfError(Module1.ActionSequenceRemoveAction(m_pActionSequence, (ulong)index));
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Joins the sequence's actions into one action of the document; null for an empty sequence.
        /// </summary>
        public unsafe Action CreateCompositeAction(Document document)
        {
            CPdfAction* action = null;
            Error.ThrowIfError(Module1.ActionSequenceCreateCompositeAction(m_pActionSequence, document.PdfDocument(), &action));
            GC.KeepAlive(this);
            return action != null ? new Action(action) : null;
        }

        /// <summary>
        /// A pointer to SDK CPdfActionSequence object.
        /// </summary>
        [CLSCompliant(false)]
        unsafe CPdfActionSequence* m_pActionSequence;

        /// <summary>
        /// Reference to document object to keep it alive when using only action object.
        /// </summary>
        Document mDocument;
    }
}
