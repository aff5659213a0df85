/*
 * Managed wrapper around a native PDF bitmap pointer and a pixel-buffer address. Cleanup and both
 * branches of Dispose(bool) release through ReleaseBitmap, and Dispose() also calls
 * GC.SuppressFinalize.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace PDF
{
    public partial class Bitmap : IDisposable
    {
        private IntPtr mPtr;
        private unsafe TPdfBitmap* m_pBitmap;
        private bool mOwnsBuffer;
    
        public IntPtr Pixels { get { return mPtr; } }
        
    
        /// <summary>
        /// Hands out the raw native bitmap pointer for use by native calls elsewhere.
        /// </summary>
        public unsafe TPdfBitmap* PdfBitmap()
        {
            return m_pBitmap;
        }
        
        private void Cleanup()
        {
            ReleaseBitmap();
        }
    
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseBitmap();
            }
            else
            {
                ReleaseBitmap();
            }
        }
    
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
    
    }
}
