/*
 * Supplies the auto-update library's no-update messages from the DriveStrings resources, reading
 * each string once when an instance is constructed.
 */
using MiraLor.AutoUpdate;
using Synchronizer.Localization.Resources;

namespace SynchronizerApp.Update;

internal class SynchronizerUpdateMessages : IUpdateMessages
{
    public string NoUpdateMessage { get; } = DriveStrings.OSS_NoUpdateMessage;

    public string NoUpdateMessageDays { get; } = DriveStrings.OSS_NoUpdateMessageDays;

    public string NoUpdateMessageHours { get; } = DriveStrings.OSS_NoUpdateMessageHours;

    public string NoUpdateMessageMinutes { get; } = DriveStrings.OSS_NoUpdateMessageMinutes;
}
