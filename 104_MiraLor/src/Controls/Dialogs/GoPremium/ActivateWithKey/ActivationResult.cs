using MiraLor.Controls.Dialogs.TransitionArguments;

namespace MiraLor.Controls.Dialogs.GoPremium.ActivateWithKey;

/// <summary>
/// Represents the outcome of key activation validation.
/// </summary>
public class ActivationResult
{
    /// <summary>
    /// Gets or sets the result type.
    /// </summary>
    public ActivationResultType Type { get; set; }

    /// <summary>
    /// Gets or sets the error message for display. Only populated when <see cref="Type"/> is <see cref="ActivationResultType.Error"/>.
    /// </summary>
    public string ErrorMessage { get; set; }

    /// <summary>
    /// Gets or sets the error code. Only populated when <see cref="Type"/> is <see cref="ActivationResultType.Error"/>.
    /// </summary>
    public string ErrorCode { get; set; }

    /// <summary>
    /// Gets or sets the validated association data. Only populated when <see cref="Type"/> is <see cref="ActivationResultType.Success"/>.
    /// </summary>
    public AssociationWithKeyArguments SuccessData { get; set; }

    /// <summary>
    /// Gets or sets the one-off edition that should be used for a redirect to another app.
    /// Only populated when <see cref="Type"/> is <see cref="ActivationResultType.InvalidOneOff"/>.
    /// </summary>
    public string PreviousOneOffEdition { get; set; }

    /// <summary>
    /// Creating results only through these factories keeps each populated field matched with its
    /// Type.
    /// </summary>
    public static ActivationResult Success(AssociationWithKeyArguments data) =>
        new() { Type = ActivationResultType.Success, SuccessData = data };

    /// <summary>
    /// The code is optional, so an error result may carry a message with a null ErrorCode.
    /// </summary>
    public static ActivationResult Failure(string message, string code = null) =>
        new() { Type = ActivationResultType.Error, ErrorMessage = message, ErrorCode = code };

    /// <summary>
    /// The edition is carried so the caller can redirect to the app for that one-off edition
    /// instead of showing an error.
    /// </summary>
    public static ActivationResult OneOffRedirect(string edition) =>
        new() { Type = ActivationResultType.InvalidOneOff, PreviousOneOffEdition = edition };
}
