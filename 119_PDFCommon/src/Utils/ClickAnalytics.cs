/*
 * Names the click events sent to analytics, grouped by where the click happens: the Home tab,
 * Convert or File.
 */
namespace PDFCommon.Utils
{
    public enum ClickAnalytics
    {
        /// <summary>
        /// None is 0 and the default value. The other members count up from 1 in the order they are
        /// declared, so inserting a member shifts every later value.
        /// </summary>
        None = 0,
        TrackHomeTabShareButtonClicked,
        TrackHomeTabCopyShareableLinkClicked,
        TrackHomeTabEmailAsAttachmentClicked,
        TrackHomeTabZipAndEmailAsAttachmentClicked,
        TrackConvertCreateFromImagesClicked,
        TrackConvertCreateFromOfficeDocumentsClicked,
        TrackConvertCreateFromScannerClicked,
        TrackConvertCreateFromClipboardImageClicked,
        TrackFileCreateFromImagesClicked,
        TrackFileCreateFromScannerClicked,
        TrackFileCreateFromClipboardImageClicked,
        TrackFileCreateFromOfficeDocumentsClicked,
        TrackFileCreateFromBlankClicked,
        TrackFileCreateCombineFilesClicked
    }
}
