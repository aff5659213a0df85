namespace PDFEditorApp.Utils
{
    /// <summary>
    /// What PDFExtraFileSelector picks files for; it decides which sources the select dialog
    /// offers (recent files, the current file).
    /// </summary>
    public enum SelectFileFor
    {
        CombineFiles,
        AttachFile,
        InsertPagesFromFile,
        AddImage,
        SignatureImage
    }
}
