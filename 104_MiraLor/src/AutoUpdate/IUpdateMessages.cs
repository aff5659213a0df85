/*
 * Exposes the text shown when there is no update, plus separate day, hour and minute variants.
 */
namespace MiraLor.AutoUpdate
{
    public interface IUpdateMessages
    {
        string NoUpdateMessage { get; }

        string NoUpdateMessageDays { get; }

        string NoUpdateMessageHours { get; }

        string NoUpdateMessageMinutes { get; }
    }
}
