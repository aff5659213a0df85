/*
 * Reads the fill and line state of a native shape selection: whether fill or line can apply or is
 * absent, current and last-used colors, line width and dash style, plus static width bounds.
 * Instances come only from the internal constructor, which wraps an existing native pointer with
 * caller-chosen ownership. Every query forwards the stored handle and returns the native answer.
 * Colors pass through WrapColor, which turns a null result into null and gives each other result
 * its own owning wrapper.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary
{
    public class PowerPointShapeSelectionProperties : IDisposable
    {
        private HandleRef swigCPtr;
        protected bool swigCMemOwn;

        internal PowerPointShapeSelectionProperties(IntPtr cPtr, bool cMemoryOwn)
        {
            // With cMemoryOwn false, Dispose only drops the handle and leaves the native object
            // alive.
            swigCMemOwn = cMemoryOwn;
            swigCPtr = new HandleRef(this, cPtr);
        }

        ~PowerPointShapeSelectionProperties()
        {
            Dispose();
        }

        internal static HandleRef getCPtr(PowerPointShapeSelectionProperties obj)
        {
            return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
        }

        public virtual void Dispose()
        {
            // Locking lets Dispose run from user code and from the finalizer thread without both
            // reaching the delete.
            lock (this)
            {
                if (swigCPtr.Handle != IntPtr.Zero)
                {
                    if (swigCMemOwn)
                    {
                        swigCMemOwn = false;
                        PowerPointMidPINVOKE.delete_PowerPointShapeSelectionProperties(swigCPtr);
                    }
                    swigCPtr = new HandleRef(null, IntPtr.Zero);
                }
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// A zero pointer maps to null, so callers can test for an absent color. Any other pointer
        /// gets a wrapper created with ownership true, so disposing that returned color deletes its
        /// native color.
        /// </summary>
        private static DrawMLColor WrapColor(IntPtr cPtr)
        {
            return (cPtr == IntPtr.Zero) ? null : new DrawMLColor(cPtr, true);
        }

        public bool canHaveFill()
        {
            return PowerPointMidPINVOKE.PowerPointShapeSelectionProperties_canHaveFill(swigCPtr);
        }

        public bool hasNoFill()
        {
            return PowerPointMidPINVOKE.PowerPointShapeSelectionProperties_hasNoFill(swigCPtr);
        }

        public DrawMLColor getFillColor()
        {
            return WrapColor(PowerPointMidPINVOKE.PowerPointShapeSelectionProperties_getFillColor(swigCPtr));
        }

        public DrawMLColor getLastUsedFillColor()
        {
            return WrapColor(PowerPointMidPINVOKE.PowerPointShapeSelectionProperties_getLastUsedFillColor(swigCPtr));
        }

        public bool canHaveLine()
        {
            return PowerPointMidPINVOKE.PowerPointShapeSelectionProperties_canHaveLine(swigCPtr);
        }

        public bool hasNoLine()
        {
            return PowerPointMidPINVOKE.PowerPointShapeSelectionProperties_hasNoLine(swigCPtr);
        }

        public DrawMLColor getLineColor()
        {
            return WrapColor(PowerPointMidPINVOKE.PowerPointShapeSelectionProperties_getLineColor(swigCPtr));
        }

        public DrawMLColor getLastUsedLineColor()
        {
            return WrapColor(PowerPointMidPINVOKE.PowerPointShapeSelectionProperties_getLastUsedLineColor(swigCPtr));
        }

        public float getLineWidth()
        {
            return PowerPointMidPINVOKE.PowerPointShapeSelectionProperties_getLineWidth(swigCPtr);
        }

        /// <summary>
        /// The native int is cast without a range check, so an unrecognized value yields an unnamed
        /// LineDashType rather than an exception.
        /// </summary>
        public LineDashType getLineDashing()
        {
            return (LineDashType)PowerPointMidPINVOKE.PowerPointShapeSelectionProperties_getLineDashing(swigCPtr);
        }

        /// <summary>
        /// These static bounds need no instance and are read from native on every call.
        /// </summary>
        public static float minLineWidth()
        {
            return PowerPointMidPINVOKE.PowerPointShapeSelectionProperties_minLineWidth();
        }

        public static float maxLineWidth()
        {
            return PowerPointMidPINVOKE.PowerPointShapeSelectionProperties_maxLineWidth();
        }
    }
}
