/*
 * States a mail operation can report: connection, authentication, folder and message syncing, and
 * failures.
 */
namespace OfficeSuite.Mail.Core
{
  public enum MailOperationState
  {
    None,
    Idle,
    SyncingFolders,
    SyncingMessages,
    AuthenticationFailed,
    Disconnected,
    Connecting,
    Connected,
    Authenticating,
    Authenticated,
    CertificateValidationFailed
  }
}
