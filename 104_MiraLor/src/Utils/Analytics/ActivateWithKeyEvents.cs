/*
 * Analytics event names for activating with a key: shown, then success or failure.
 */
namespace MiraLor.Utils.Analytics;

public static class ActivateWithKeyEvents
{
    public const string activate_with_key_shown = "activate_with_key_shown";
    public const string activate_with_key_success = "activate_with_key_success";
    public const string activate_with_key_fail = "activate_with_key_fail";
}
