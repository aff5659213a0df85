/*
 * Exposes bullet-type codes as integers that the native library reports once, when this class is
 * first used, and maps a code to its font string. Instances hold only a native handle. The public
 * constructor creates a native object that this wrapper owns, and Dispose or the finalizer frees
 * it exactly once.
 */
using System;
using System.Runtime.InteropServices;

namespace DocumentLibrary
{
    public class BulletTypes : IDisposable
    {
        /// <summary>
        /// Native object address; HandleRef keeps this wrapper reachable until each native call
        /// that receives it returns.
        /// </summary>
        private HandleRef swigCPtr;
        /// <summary>
        /// True while this wrapper must free the native object; it is cleared before the delete, so
        /// a second Dispose cannot free it again.
        /// </summary>
        protected bool swigCMemOwn;

        internal BulletTypes(IntPtr cPtr, bool cMemoryOwn)
        {
            swigCMemOwn = cMemoryOwn;
            swigCPtr = new HandleRef(this, cPtr);
        }

        public BulletTypes() : this(PowerPointMidPINVOKE.new_BulletTypes(), true)
        {
        }

        ~BulletTypes()
        {
            Dispose();
        }

        internal static HandleRef getCPtr(BulletTypes obj)
        {
            // A null wrapper becomes a zero handle, so the native call receives a null pointer
            // instead of a null reference exception.
            return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
        }

        public virtual void Dispose()
        {
            lock (this)
            {
                // A second call finds a zero handle, skips the delete and only suppresses
                // finalization again.
                if (swigCPtr.Handle != IntPtr.Zero)
                {
                    if (swigCMemOwn)
                    {
                        swigCMemOwn = false;
                        PowerPointMidPINVOKE.delete_BulletTypes(swigCPtr);
                    }
                    swigCPtr = new HandleRef(null, IntPtr.Zero);
                }
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Static lookup: pass one of the codes below and get back whatever string the native side
        /// maps it to.
        /// </summary>
        public static string getFont(int bulletType)
        {
            return PowerPointMidPINVOKE.BulletTypes_getFont(bulletType);
        }

        /// <summary>
        /// Each code is fetched from native during static initialization, so these are values
        /// reported by the loaded library, not constants compiled here.
        /// </summary>
        public static readonly int NONE = PowerPointMidPINVOKE.BulletTypes_NONE_get();
        public static readonly int filledRound = PowerPointMidPINVOKE.BulletTypes_filledRound_get();
        public static readonly int hollowRound = PowerPointMidPINVOKE.BulletTypes_hollowRound_get();
        public static readonly int filledSquare = PowerPointMidPINVOKE.BulletTypes_filledSquare_get();
        public static readonly int hollowSquare = PowerPointMidPINVOKE.BulletTypes_hollowSquare_get();
        public static readonly int star = PowerPointMidPINVOKE.BulletTypes_star_get();
        public static readonly int arrow = PowerPointMidPINVOKE.BulletTypes_arrow_get();
        public static readonly int checkmark = PowerPointMidPINVOKE.BulletTypes_checkmark_get();
    }
}
