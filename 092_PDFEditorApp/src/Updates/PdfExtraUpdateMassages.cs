/*
 * Supplies the auto-updater's no-update messages. It holds four fixed resource keys, and each text
 * property calls Localize on its key at every read, so the text is whatever Localize returns at
 * that moment and is never cached.
 */
using MiraLor.AutoUpdate;
using OfficeSuite.Localization;

namespace PDFEditorApp.Updates
{
    internal class PdfExtraUpdateMassages : IUpdateMessages
    {
        public string NoUpdateMessageResourceKey { get; } = "PdfExtra_NoUpdateMessage";

        public string NoUpdateMessageDaysResourceKey { get; } = "PdfExtra_NoUpdateMessageDays";

        public string NoUpdateMessageHoursResourceKey { get; } = "PdfExtra_NoUpdateMessageHours";

        public string NoUpdateMessageMinutesResourceKey { get; } = "PdfExtra_NoUpdateMessageMinutes";

        public string NoUpdateMessage => NoUpdateMessageResourceKey.Localize();

        public string NoUpdateMessageDays => NoUpdateMessageDaysResourceKey.Localize();

        public string NoUpdateMessageHours => NoUpdateMessageHoursResourceKey.Localize();

        public string NoUpdateMessageMinutes => NoUpdateMessageMinutesResourceKey.Localize();
    }
}
