namespace MiraLor.Utils.ProductName;

/// <summary>
/// The PDF editor's product name on the web shop and in its links, formed as the suite's is.
/// </summary>
public class PdfEditorProductNameProvider : IProductNameProvider
{
    public string GetName()
    {
        return "PDFEditorWindows";
    }
}
