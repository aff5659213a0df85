/*
 * Result object with one settable flag, CanChangeText, and no other state.
 */
namespace OfficeSuite.Mail.Cef
{
    public class CanChangeTextOnLinkInsertResult
    {
        public bool CanChangeText { get; set; }
    }
}
