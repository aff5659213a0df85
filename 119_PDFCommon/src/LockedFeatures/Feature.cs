namespace PDFCommon.LockedFeatures
{
    /// <summary>
    /// The ids of the editor's own locked features, as its commands ask for them (PremiumFeatureCommand) and its
    /// locked-feature list registers them; the ids both programs share stand in <see cref="PdfPremiumFeatures"/>.
    /// </summary>
    public static class Feature
    {
        public const string CreateBlankDocument = "Create Blank Document";
        public const string CreateFromClipboard = "Create From Clipboard";
        public const string CreateFromImage = "Create From Image";
        public const string CreateFromScanner = "Create From Scanner";
        public const string CombineFiles = PdfPremiumFeatures.CombineFiles;
        public const string ConvertDocumentsToPdf = "Convert Documents To Pdf";
        public const string OrganizePages = "Organize Pages";
        public const string RecognizeText = PdfPremiumFeatures.RecognizeText;
        public const string Forms = "Forms";
        public const string Translate = "Translate";
        public const string ExportToImage = "Export To Image";
    }
}
