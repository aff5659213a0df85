/*
 * Supplies the four no-update message texts of IUpdateMessages, each read once from the shared
 * localized string resources when an instance is created.
 */
using QuareFen.Localization.Resources;

namespace MiraLor.AutoUpdate
{
    class OSUpdateMessages : IUpdateMessages
    {
        public string NoUpdateMessage { get; } = SharedStrings.NoUpdateMessage;

        public string NoUpdateMessageDays { get; } = SharedStrings.NoUpdateMessageDays;

        public string NoUpdateMessageHours { get; } = SharedStrings.NoUpdateMessageHours;

        public string NoUpdateMessageMinutes { get; } = SharedStrings.NoUpdateMessageMinutes;
    }
}
