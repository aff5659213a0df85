/*
 * Polygon annotation built on the polyline base; GetPolygonAnnotation reinterprets the stored
 * native pointer as a polygon annotation.
 */
using System.Runtime.CompilerServices;

namespace PDF
{
    public partial class PolygonAnnotation : BasePolylineAnnotation
    {
        public unsafe PolygonAnnotation(Document document, CPdfAnnotation* annotation)
            : base(document, annotation)
        {
        }

        unsafe private CPdfPolygonAnnotation* GetPolygonAnnotation()
        {
            return (CPdfPolygonAnnotation*) m_pAnnotation;
        }
    }
}
