/*
 * Wraps a native stamp annotation, reading its name from native memory and routing name writes
 * through the inherited IconName property.
 */
using System;

namespace PDF
{    
    public class StampAnnotation : MarkupAnnotation
    {        
        public unsafe StampAnnotation(Document document, CPdfAnnotation* annotation)
            : base(document, annotation)
        {
        }

        public unsafe string Name
        {
            get
            {
                IntPtr pStdString = new IntPtr(m_pAnnotation->m_pName);                
                // A null native name pointer gives null, not an empty string.
                if (pStdString == IntPtr.Zero)
                    return null;
                // Copies the null-terminated native bytes into a new managed string.
                return new string((sbyte*)pStdString.ToPointer());
            }
            set
            {
                IconName = value;
            }
        }
    }
}
