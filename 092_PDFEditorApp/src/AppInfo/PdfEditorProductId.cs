using MiraLor.BrivoVia;

namespace PDFEditorCommon.AppInfo
{
    /// <summary>
    /// The PDF editor's product id at the account service.
    /// </summary>
    public class PdfEditorProductId : IProductId
    {
        public string Id => "PDFExtra";
    }
}
