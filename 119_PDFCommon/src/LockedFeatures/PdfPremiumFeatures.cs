/*
 * Holds premium PDF feature names as string constants, and a read-only Commands table that maps
 * command names to the feature that locks them. Many commands share one feature, and a few table
 * entries use Feature values or literal strings in place of these constants. Because these are
 * const fields, their text is copied into calling assemblies when those are compiled, so a changed
 * value takes effect only after the callers are rebuilt.
 */
using System.Collections.Generic;

namespace PDFCommon.LockedFeatures
{
    public static class PdfPremiumFeatures
    {
        /// <summary>
        /// Both SignDocument and SignDocumentFromMenu map to this value, so the two are locked
        /// together.
        /// </summary>
        public const string SignDocument = "Sign Document";
        /// <summary>
        /// ClearSignature maps to this value.
        /// </summary>
        public const string ClearDocumentSignature = "Clear Document Signature";
        /// <summary>
        /// Fourteen page commands share this value, among them labels, rotation, duplicate, delete,
        /// insert and extract; SplitFile maps to a Feature value instead.
        /// </summary>
        public const string EditPages = "Edit Pages";
        public const string ExportToWord = "Export To Word";
        public const string ExportToExcel = "Export To Excel";
        /// <summary>
        /// Reached through the key ExportToEPub. Dictionary keys are compared with case sensitivity
        /// by default, so that key has to match exactly.
        /// </summary>
        public const string ExportToePub = "Export To ePub";
        public const string ExportToPowerpoint = "Export to PowerPoint";
        /// <summary>
        /// Shared by InsertText and the Bold, Italic, Superscript and Subscript toggles.
        /// </summary>
        public const string EditText = "Edit Text";
        public const string EditImage = "Edit Image";
        public const string EditPdf = "Edit PDF";
        /// <summary>
        /// Shared by the add, edit, remove and add-on-selected-text hyperlink commands.
        /// </summary>
        public const string EditLink = "Edit Link";
        public const string ChangeDocumentProperties = "Change Document Properties";
        /// <summary>
        /// The value is "Bookmarks"; the two bookmark insert commands map to it.
        /// </summary>
        public const string UseBookmarks = "Bookmarks";
        public const string Attachments = "Attachments";
        public const string QuickSign = "Quick Sign";
        public const string Compress = "Compress";
        public const string CombineFiles = "Combine Files";
        public const string DeleteAllAnnotations = "Delete All Annotations";
        public const string Flatten = "Flatten";
        /// <summary>
        /// The value has no space, so lookups have to use it exactly as written.
        /// </summary>
        public const string RecognizeText = "RecognizeText";

        /// <summary>
        /// The locked feature of each command that the PDF windows bind through a
        /// PremiumFeatureCommandBinding in their XAML, by command name (the names that the programs'
        /// locked-feature lists register).
        /// </summary>
        public static IReadOnlyDictionary<string, string> Commands { get; } = new Dictionary<string, string>
        {
            ["ExportToWord"] = ExportToWord,
            ["ExportToExcel"] = ExportToExcel,
            ["ExportToPowerpoint"] = ExportToPowerpoint,
            ["ExportToEPub"] = ExportToePub,
            ["SignDocument"] = SignDocument,
            ["SignDocumentFromMenu"] = SignDocument,
            ["ClearSignature"] = ClearDocumentSignature,
            ["Compress"] = Compress,
            ["DeleteAllAnnotations"] = DeleteAllAnnotations,
            ["Flatten"] = Flatten,
            ["RecognizeText"] = RecognizeText,
            ["PageLabels"] = EditPages,
            ["RotatePages"] = EditPages,
            ["RotatePagesClockwise"] = EditPages,
            ["RotatePagesCounterclockwise"] = EditPages,
            ["RotatePageClockwiseFromHoverMenu"] = EditPages,
            ["RotatePageCounterclockwiseFromHoverMenu"] = EditPages,
            ["DuplicatePages"] = EditPages,
            ["DeletePages"] = EditPages,
            ["DeletePageFromHoverMenu"] = EditPages,
            ["InsertBlankPages"] = EditPages,
            ["InsertPagesFromFile"] = EditPages,
            ["InsertFromScanner"] = EditPages,
            ["InsertImageFromClipboard"] = EditPages,
            ["ExtractPages"] = EditPages,
            ["SplitFile"] = Feature.OrganizePages,
            ["InsertPicture"] = EditImage,
            ["InsertText"] = EditText,
            ["ToggleBold"] = EditText,
            ["ToggleItalic"] = EditText,
            ["ToggleSuperscript"] = EditText,
            ["ToggleSubscript"] = EditText,
            ["SwitchContentEditing"] = EditPdf,
            ["InsertOnlinePicture"] = "Insert Online Picture",
            ["InsertChildBookmark"] = UseBookmarks,
            ["InsertSiblingBookmark"] = UseBookmarks,
            ["AddHyperlink"] = EditLink,
            ["EditHyperlink"] = EditLink,
            ["RemoveHyperlink"] = EditLink,
            ["AddLinkOnSelectedText"] = EditLink,
            ["CropArea"] = "Crop",
            ["CropPages"] = "Crop",
            ["SetPageSize"] = "SetPageSize",
            ["CreateFromImage"] = Feature.CreateFromImage,
            ["CreateFromScanner"] = Feature.CreateFromScanner,
            ["CreateFromClipboard"] = Feature.CreateFromClipboard,
            ["CreateFromOfficeDocuments"] = Feature.ConvertDocumentsToPdf,
            ["ShowFormProperties"] = Feature.Forms,
            ["AddTextFormField"] = Feature.Forms,
            ["AddCheckboxFormField"] = Feature.Forms,
            ["AddRadioButtonFormField"] = Feature.Forms,
            ["AddFormPushButton"] = Feature.Forms,
            ["AddFormDropdown"] = Feature.Forms,
            ["AddFormListbox"] = Feature.Forms,
            ["AddFormSignature"] = Feature.Forms,
            ["FormEdit"] = Feature.Forms,
        };
    }
}
