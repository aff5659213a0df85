/*
 * Declares the asynchronous account-identity contract, covering registration, sign-in by password,
 * token, exchange code or email alone, email validation, password reset and identity lookup. Every
 * registration or sign-in call returns LoginData, while the reset and resend calls return a bare
 * Task. Each method takes a cancellation token as its last argument.
 */
using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Data;

namespace OfficeSuite.BrivoVia.Contracts
{
    public interface IAuth
    {
        Task<LoginData> Register(string id, string password, System.Threading.CancellationToken ct);
        Task<LoginData> RegisterWithName(string id, string password, string fullName, System.Threading.CancellationToken ct);
        Task<ValidateEmailData> ValidateEmail(string appSecret, string email, string source, System.Threading.CancellationToken ct);
        Task<LoginData> Login(string id, string password, System.Threading.CancellationToken ct);
        Task ResetPasswordAttempt(string id, string token, string password, System.Threading.CancellationToken ct);
        /// <summary>
        /// Here and in the next three methods, the parameter named token is the cancellation token,
        /// not a string token as in ResetPasswordAttempt.
        /// </summary>
        Task ResendValidationAfterReset(string id, System.Threading.CancellationToken token);
        Task ResendValidation(string id, System.Threading.CancellationToken token);
        Task ResetPasswordRequest(string id, System.Threading.CancellationToken token);
        Task ResetPassword(string id, System.Threading.CancellationToken token);
        Task<IdentityInfo> IdentityInfo(string id, System.Threading.CancellationToken ct);
        Task<IdentityInfo> FindIdentityInfo(string id, System.Threading.CancellationToken ct);
        Task<LoginData> SignInByToken(string accountId, string token, System.Threading.CancellationToken ct);
        Task<LoginData> RegisterOrSignInNoPassword(string email, System.Threading.CancellationToken ct);
        Task<LoginData> SignInWithExchangeCode(string exchangeCode, string account, System.Threading.CancellationToken ct);
    }
}
