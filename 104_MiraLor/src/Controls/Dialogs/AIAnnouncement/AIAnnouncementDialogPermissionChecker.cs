/*
 * Tracks whether the AI announcement dialog has been shown, using a flag in the shared settings
 * repository. ShouldDisplay returns true until MarkAsDisplayed sets the flag, and false from then
 * on for as long as the stored flag stays set.
 */
using MiraLor.Settings;
using OfficeSuite.Settings;

namespace MiraLor.Controls.Dialogs.AIAnnouncement;

public class AIAnnouncementDialogPermissionChecker
{
    private readonly ISharedSettingsRepository settingsRepository;

    public AIAnnouncementDialogPermissionChecker(ISharedSettingsRepository settingsRepository)
    {
        this.settingsRepository = settingsRepository;
    }

    public bool ShouldDisplay()
    {
        return !GetIsAIAnnouncementDisplayed();
    }

    public void MarkAsDisplayed()
    {
        settingsRepository.ReadWriteAtomic(settings =>
        {
            settings.IsAnnouncementDialogDisplayed = true;
        });
    }

    private bool GetIsAIAnnouncementDisplayed()
    {
        var shared = settingsRepository.Read<IAIAnnouncementSettings>();
        return shared.IsAnnouncementDialogDisplayed;
    }
}
