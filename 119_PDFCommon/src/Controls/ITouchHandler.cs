/*
 * Lets touch code ask whether an annotation is being inserted.
 */
using System.Windows;

namespace PDFCommon.Controls
{
    public interface ITouchHandler
    {
        bool IsInsertingAnnotation { get; }
    }
}
