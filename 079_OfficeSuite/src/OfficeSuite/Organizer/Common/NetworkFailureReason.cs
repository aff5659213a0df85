/*
 * Why a network operation failed, with None being the zero default.
 */
namespace OfficeSuite.Organizer.Common;

public enum NetworkFailureReason
{
    None,
    AuthenticationFailed,
    CertificateValidationFailed
}
