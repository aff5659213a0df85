/*
 * Immutable bundle of the seven string values written into the boot page, filled by
 * CelloReferralViewModel.CreateBootParametersAsync and read by CelloBootPageFactory.CreateHtml.
 */
namespace MiraLor.Referral.Cello;

internal class CelloBootParameters
{
    /// <summary>
    /// Every argument is a string, so swapping two positions still compiles. Callers must keep the
    /// order productId, token, scriptUrl, language, fullName, email, themeMode.
    /// </summary>
    public CelloBootParameters(string productId, string token, string scriptUrl, string language, string fullName, string email, string themeMode)
    {
        ProductId = productId;
        Token = token;
        ScriptUrl = scriptUrl;
        Language = language;
        FullName = fullName;
        Email = email;
        ThemeMode = themeMode;
    }

    public string ProductId { get; }

    public string Token { get; }

    public string ScriptUrl { get; }

    public string Language { get; }

    public string FullName { get; }

    public string Email { get; }

    public string ThemeMode { get; }
}
