/*
 * Wraps a native spell-check word object behind a handle. Property reads and writes forward to
 * native calls, and after each call any exception the native side left pending is rethrown here.
 * The ownership flag decides whether Dispose frees the native object, and the finalizer calls
 * Dispose as a fallback.
 */
namespace DocumentLibrary
{
    using System;
    using System.Runtime.InteropServices;

    public class PPTSpellCheckWord : IDisposable
    {
        /// <summary>
        /// When true, Dispose deletes the native object; the flag is cleared first so that a second
        /// Dispose or the finalizer never deletes it again.
        /// </summary>
        private bool swigCMemOwnBase;
        private HandleRef swigCPtr;

        /// <summary>
        /// Wraps an existing native pointer; pass cMemoryOwn false when something else owns it, so
        /// this wrapper never frees it.
        /// </summary>
        public PPTSpellCheckWord(IntPtr cPtr, bool cMemoryOwn)
        {
            this.swigCMemOwnBase = cMemoryOwn;
            this.swigCPtr = new HandleRef(this, cPtr);
        }

        /// <summary>
        /// Creates a new native object that this wrapper owns; a null shapeId reaches native code
        /// as a zero handle through getCPtr.
        /// </summary>
        public PPTSpellCheckWord(string word, string language, int pageIndex, bool isNotes, ShapeIdType shapeId, int cursorStart, int cursorEnd) : this(PowerPointMidPINVOKE.new_PPTSpellCheckWord(word, language, pageIndex, isNotes, ShapeIdType.getCPtr(shapeId), cursorStart, cursorEnd), true)
        {
            if (PowerPointMidPINVOKE.SWIGPendingException.Pending)
            {
                throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
            }
        }

        public WordLanguagePair _wordLanguagePair
        {
            get
            {
                IntPtr ptr = PowerPointMidPINVOKE.PPTSpellCheckWord__wordLanguagePair_get(this.swigCPtr);
                // A zero pointer yields null; otherwise the returned wrapper does not own the
                // pointer, so disposing it frees nothing.
                WordLanguagePair pair = (ptr == IntPtr.Zero) ? null : new WordLanguagePair(ptr, false);
                if (PowerPointMidPINVOKE.SWIGPendingException.Pending)
                {
                    throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
                }
                return pair;
            }
            set
            {
                // A null value is sent to the native setter as a zero handle.
                PowerPointMidPINVOKE.PPTSpellCheckWord__wordLanguagePair_set(this.swigCPtr, WordLanguagePair.getCPtr(value));
                if (PowerPointMidPINVOKE.SWIGPendingException.Pending)
                {
                    throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
                }
            }
        }

        public PPTSelectionLocation _location
        {
            get
            {
                IntPtr ptr = PowerPointMidPINVOKE.PPTSpellCheckWord__location_get(this.swigCPtr);
                PPTSelectionLocation location = (ptr == IntPtr.Zero) ? null : new PPTSelectionLocation(ptr, false);
                if (PowerPointMidPINVOKE.SWIGPendingException.Pending)
                {
                    throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
                }
                return location;
            }
            set
            {
                PowerPointMidPINVOKE.PPTSpellCheckWord__location_set(this.swigCPtr, PPTSelectionLocation.getCPtr(value));
                if (PowerPointMidPINVOKE.SWIGPendingException.Pending)
                {
                    throw PowerPointMidPINVOKE.SWIGPendingException.Retrieve();
                }
            }
        }

        public virtual void Dispose()
        {
            lock (this)
            {
                // A zero handle means the object was already disposed, so repeated calls do
                // nothing.
                if (this.swigCPtr.Handle != IntPtr.Zero)
                {
                    if (this.swigCMemOwnBase)
                    {
                        this.swigCMemOwnBase = false;
                        PowerPointMidPINVOKE.delete_PPTSpellCheckWord(this.swigCPtr);
                    }
                    // The handle is cleared even when this wrapper does not own the object, so
                    // later calls pass a zero handle.
                    this.swigCPtr = new HandleRef(null, IntPtr.Zero);
                }
                GC.SuppressFinalize(this);
            }
        }

        ~PPTSpellCheckWord()
        {
            this.Dispose();
        }

        public static HandleRef getCPtr(PPTSpellCheckWord obj)
        {
            // Null maps to a zero handle so that native calls can take a null argument.
            return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
        }
    }
}
