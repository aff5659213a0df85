/*
 * Wraps a native optional-property object that holds TableBorder values and exposes its queries
 * and updates to managed code. Each method passes the wrapped pointer to a matching native entry
 * point. It then checks for an error recorded by the native side and rethrows it as a managed
 * exception. An ownership flag decides whether disposing the wrapper frees the native object, and
 * Dispose clears both the flag and the pointer so the object is freed at most once.
 */
using System;
using System.Runtime.InteropServices;

namespace quarefen.wordbe {
    public class TableBorderOptionalProperty : IDisposable {
        /// <summary>
        /// HandleRef keeps this wrapper reachable during each native call, so the finalizer cannot
        /// free the native object while a call is still using the pointer.
        /// </summary>
        private HandleRef swigCPtr;
        /// <summary>
        /// True only when this wrapper must delete the native object. The two public constructors
        /// below set it to true; the pointer constructor takes it from the caller.
        /// </summary>
        protected bool swigCMemOwn;

        /// <summary>
        /// Wraps an existing native pointer without copying it. Passing false for cMemoryOwn leaves
        /// deletion to whoever owns the pointer.
        /// </summary>
        public TableBorderOptionalProperty(IntPtr cPtr, bool cMemoryOwn) {
            swigCMemOwn = cMemoryOwn;
            swigCPtr = new HandleRef(this, cPtr);
        }

        /// <summary>
        /// Returns a zero handle for a null wrapper, so a null TableBorderOptionalProperty reaches
        /// native code as a null pointer instead of raising NullReferenceException.
        /// </summary>
        public static HandleRef getCPtr(TableBorderOptionalProperty obj) {
            return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
        }

        /// <summary>
        /// Lets the garbage collector free an owned native object that was never disposed
        /// explicitly.
        /// </summary>
        ~TableBorderOptionalProperty() {
            Dispose();
        }

        /// <summary>
        /// The lock serialises explicit Dispose with other callers. Ownership is cleared before the
        /// native delete, so a second call skips the delete. The pointer is zeroed afterwards, so
        /// any later method passes a null pointer to native code. SuppressFinalize runs even when
        /// the wrapper was already disposed.
        /// </summary>
        public virtual void Dispose() {
            lock(this) {
                if (swigCPtr.Handle != IntPtr.Zero) {
                    if (swigCMemOwn) {
                        swigCMemOwn = false;
                        WordBEDotNetPINVOKE.delete_TableBorderOptionalProperty(swigCPtr);
                    }
                    swigCPtr = new HandleRef(null, IntPtr.Zero);
                }
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// The chained constructor stores the new pointer with ownership before the pending-error
        /// check. If that check throws, the finalizer still deletes the partly built object.
        /// </summary>
        public TableBorderOptionalProperty() : this(WordBEDotNetPINVOKE.new_TableBorderOptionalProperty__SWIG_0(), true) {
            if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
        }

        /// <summary>
        /// The enum travels to native code as its integer value.
        /// </summary>
        public TableBorderOptionalProperty(optional_property_mode mode) : this(WordBEDotNetPINVOKE.new_TableBorderOptionalProperty__SWIG_1((int)mode), true) {
            if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
        }

        public bool hasBaseValue() {
            // The native call cannot throw across the boundary, so it records any error. The check
            // right after each call turns that record into a managed exception before the result
            // is used.
            bool ret = WordBEDotNetPINVOKE.TableBorderOptionalProperty_hasBaseValue(swigCPtr);
            if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
            return ret;
        }

        public TableBorder baseValue() {
            // The returned wrapper is created with ownership set to true, so disposing it or
            // letting it be finalized deletes the native TableBorder it points to. The same holds
            // for initialValue and both value overloads.
            TableBorder ret = new TableBorder(WordBEDotNetPINVOKE.TableBorderOptionalProperty_baseValue(swigCPtr), true);
            if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
            return ret;
        }

        public bool hasInitialValue() {
            bool ret = WordBEDotNetPINVOKE.TableBorderOptionalProperty_hasInitialValue(swigCPtr);
            if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
            return ret;
        }

        public TableBorder initialValue() {
            TableBorder ret = new TableBorder(WordBEDotNetPINVOKE.TableBorderOptionalProperty_initialValue(swigCPtr), true);
            if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
            return ret;
        }

        public bool isChanged() {
            bool ret = WordBEDotNetPINVOKE.TableBorderOptionalProperty_isChanged(swigCPtr);
            if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
            return ret;
        }

        public bool isChecked() {
            bool ret = WordBEDotNetPINVOKE.TableBorderOptionalProperty_isChecked(swigCPtr);
            if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
            return ret;
        }

        public bool isValueUnset() {
            bool ret = WordBEDotNetPINVOKE.TableBorderOptionalProperty_isValueUnset(swigCPtr);
            if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
            return ret;
        }

        public bool hasValue() {
            bool ret = WordBEDotNetPINVOKE.TableBorderOptionalProperty_hasValue(swigCPtr);
            if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
            return ret;
        }

        public bool hasNewValue() {
            bool ret = WordBEDotNetPINVOKE.TableBorderOptionalProperty_hasNewValue(swigCPtr);
            if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
            return ret;
        }

        public TableBorder value() {
            TableBorder ret = new TableBorder(WordBEDotNetPINVOKE.TableBorderOptionalProperty_value__SWIG_0(swigCPtr), true);
            if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
            return ret;
        }

        public TableBorder value(TableBorder defaultValue) {
            // A null defaultValue is passed to native code as a null pointer through
            // TableBorder.getCPtr.
            TableBorder ret = new TableBorder(WordBEDotNetPINVOKE.TableBorderOptionalProperty_value__SWIG_1(swigCPtr, TableBorder.getCPtr(defaultValue)), true);
            if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
            return ret;
        }

        public void setValue(TableBorder newValue) {
            // Only the native pointer of newValue is passed, and the managed wrapper keeps its own
            // ownership flag.
            WordBEDotNetPINVOKE.TableBorderOptionalProperty_setValue__SWIG_0(swigCPtr, TableBorder.getCPtr(newValue));
            if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
        }

        public void toggleValue(bool newState) {
            WordBEDotNetPINVOKE.TableBorderOptionalProperty_toggleValue(swigCPtr, newState);
            if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
        }

        /// <summary>
        /// Both default borders go through TableBorder.getCPtr, so either may be null and arrive as
        /// a null pointer.
        /// </summary>
        public void setValueForChecked(TableBorder defUncheckValue, TableBorder defCheckValue, bool useCheckedState) {
            WordBEDotNetPINVOKE.TableBorderOptionalProperty_setValueForChecked(swigCPtr, TableBorder.getCPtr(defUncheckValue), TableBorder.getCPtr(defCheckValue), useCheckedState);
            if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
        }

        public void unsetValue() {
            WordBEDotNetPINVOKE.TableBorderOptionalProperty_unsetValue(swigCPtr);
            if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
        }

        public bool isUnsetable() {
            bool ret = WordBEDotNetPINVOKE.TableBorderOptionalProperty_isUnsetable(swigCPtr);
            if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
            return ret;
        }

        public void reset() {
            WordBEDotNetPINVOKE.TableBorderOptionalProperty_reset(swigCPtr);
            if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
        }

        public void mergeInitialValue(TableBorder value) {
            WordBEDotNetPINVOKE.TableBorderOptionalProperty_mergeInitialValue(swigCPtr, TableBorder.getCPtr(value));
            if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
        }

        public void setBaseValue(TableBorder value) {
            WordBEDotNetPINVOKE.TableBorderOptionalProperty_setBaseValue(swigCPtr, TableBorder.getCPtr(value));
            if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
        }

        public void resetBaseValue() {
            WordBEDotNetPINVOKE.TableBorderOptionalProperty_resetBaseValue(swigCPtr);
            if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
        }

        public void setValue(TableBorder value, optional_property_value specificValue) {
            // specificValue is cast to int for the native call, so the two enums must keep the
            // numbering the native side expects.
            WordBEDotNetPINVOKE.TableBorderOptionalProperty_setValue__SWIG_1(swigCPtr, TableBorder.getCPtr(value), (int)specificValue);
            if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
        }

        public optional_property_mode getMode() {
            int ret = WordBEDotNetPINVOKE.TableBorderOptionalProperty_getMode(swigCPtr);
            if (WordBEDotNetPINVOKE.SWIGPendingException.Pending) throw WordBEDotNetPINVOKE.SWIGPendingException.Retrieve();
            // The cast from int does not check the value, so a native value with no matching
            // optional_property_mode member comes back as an unnamed enum value.
            return (optional_property_mode)ret;
        }
    }
}
