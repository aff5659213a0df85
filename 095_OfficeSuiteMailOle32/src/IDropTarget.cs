using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace OfficeSuite.Mail.Ole32
{
    /// <summary>
    /// The OLE drop target interface that RegisterDragDrop takes; the methods stand in the order of
    /// its vtable.
    /// </summary>
    [ComImport]
    [Guid("00000122-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDropTarget
    {
        void DragEnter(IDataObject dataObject, int grfKeyState, Point pt, ref int pdwEffect);

        void DragOver(int grfKeyState, Point pt, ref int pdwEffect);

        void DragLeave();

        void Drop(IDataObject dataObject, int grfKeyState, Point pt, ref int pdwEffect);
    }

    /// <summary>
    /// The effect a drop target reports back to the drag source.
    /// </summary>
    public enum DROPEFFECT
    {
        DROPEFFECT_NONE = 0,
        DROPEFFECT_COPY = 1
    }
}
