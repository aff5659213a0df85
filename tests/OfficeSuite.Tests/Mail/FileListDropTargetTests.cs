using System.Drawing;
using System.Runtime.InteropServices.ComTypes;
using OfficeSuite.Mail.Ole32;
using Xunit;

namespace OfficeSuite.Tests.Mail
{
    public class FileListDropTargetTests
    {
        private sealed class Target : FileListDropTarget
        {
            public string[] Dropped;

            protected override void OnFileListDroppped(string[] files) => Dropped = files;
        }

        /// <summary>
        /// Data of a drag that holds no file list: it answers every format query with S_FALSE.
        /// </summary>
        private sealed class TextOnlyData : IDataObject
        {
            public FORMATETC Asked;

            public int QueryGetData(ref FORMATETC format)
            {
                Asked = format;
                return 1;
            }

            public void GetData(ref FORMATETC format, out STGMEDIUM medium) => throw new System.NotSupportedException();
            public void GetDataHere(ref FORMATETC format, ref STGMEDIUM medium) => throw new System.NotSupportedException();
            public int GetCanonicalFormatEtc(ref FORMATETC formatIn, out FORMATETC formatOut) => throw new System.NotSupportedException();
            public void SetData(ref FORMATETC formatIn, ref STGMEDIUM medium, bool release) => throw new System.NotSupportedException();
            public IEnumFORMATETC EnumFormatEtc(DATADIR direction) => throw new System.NotSupportedException();
            public int DAdvise(ref FORMATETC pFormatetc, ADVF advf, IAdviseSink adviseSink, out int connection) => throw new System.NotSupportedException();
            public void DUnadvise(int connection) => throw new System.NotSupportedException();
            public int EnumDAdvise(out IEnumSTATDATA enumAdvise) => throw new System.NotSupportedException();
        }

        [Fact]
        public void DragWithoutFileListShowsNoDropAndDropsNothing()
        {
            var target = new Target();
            var data = new TextOnlyData();
            int effect = (int)DROPEFFECT.DROPEFFECT_COPY;

            target.DragEnter(data, 0, Point.Empty, ref effect);
            Assert.Equal((short)NativeMethods.CF_HDROP, data.Asked.cfFormat);
            Assert.Equal(TYMED.TYMED_HGLOBAL, data.Asked.tymed);

            target.DragOver(0, Point.Empty, ref effect);
            Assert.Equal((int)DROPEFFECT.DROPEFFECT_NONE, effect);

            // The source offers copy or move (DROPEFFECT_MOVE is 2): nothing was dropped, so it must keep its data.
            effect = (int)DROPEFFECT.DROPEFFECT_COPY | 2;
            target.Drop(data, 0, Point.Empty, ref effect);
            Assert.Null(target.Dropped);
            Assert.Equal((int)DROPEFFECT.DROPEFFECT_NONE, effect);
        }
    }
}
