using ExcelLibInterop;

namespace Spreadsheet.EventSources
{
    class ContextControlsEventArgs
    {
        internal HitTestKind htk;
        internal System.Windows.Point pos;

        public ContextControlsEventArgs(System.Windows.Point pos, HitTestKind htk)
        {
            this.pos = pos;
            this.htk = htk;
        }
    }
}
