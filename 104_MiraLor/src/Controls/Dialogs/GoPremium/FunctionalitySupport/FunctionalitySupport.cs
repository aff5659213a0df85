/*
 * Decides which paid features the UI offers, based on the current application mode. Each feature
 * flag is true when the mode can still be upgraded or when the mode itself supports the feature,
 * so an upgradeable mode shows every feature as something to buy. The constructor subscribes to
 * the mode's change event and raises property-changed for each flag, so bound views re-read them
 * after a mode switch. The retail subclass replaces the monetization, TelreZo and account flags
 * with a premium-and-not-one-off check.
 */
using MiraLor.AppMode;
using Prism.Mvvm;

namespace MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;

public class FunctionalitySupport : BindableBase, IFunctionalitySupport
{
    protected readonly IApplicationMode applicationMode;

    public FunctionalitySupport(IApplicationMode applicationMode)
    {
        // The handler is never unsubscribed in this code. Any new flag must be added to this list,
        // or bindings will keep its old value after a mode change.
        applicationMode.ModeChanged += (s, e) =>
        {
            RaisePropertyChanged(nameof(SupportsAIParaphraser));
            RaisePropertyChanged(nameof(SupportsConvert));
            RaisePropertyChanged(nameof(SupportsConvertPaidEngines));
            RaisePropertyChanged(nameof(SupportsConvertDocumentsToPdf));
            RaisePropertyChanged(nameof(SupportsEvrotrust));
            RaisePropertyChanged(nameof(SupportsAccount));
            RaisePropertyChanged(nameof(SupportsTelreZo));
            RaisePropertyChanged(nameof(SupportsTranslate));
            RaisePropertyChanged(nameof(IsMonetizationEnabled));
            RaisePropertyChanged(nameof(SupportsForms));
            RaisePropertyChanged(nameof(SupportsRedact));
            RaisePropertyChanged(nameof(SupportsOCR));
            RaisePropertyChanged(nameof(SupportsExportToPdf));
        };

        this.applicationMode = applicationMode;
    }

    /// <summary>
    /// The base class turns these three on unconditionally; they are virtual so editions can
    /// restrict them.
    /// </summary>
    public virtual bool IsMonetizationEnabled => true;

    public virtual bool SupportsTelreZo => true;

    public virtual bool SupportsAccount => true;

    public bool SupportsAIParaphraser => IsSupported(applicationMode.IsAIAssistantSupported);

    public bool SupportsConvert => IsSupported(applicationMode.IsPdfConvertSupported);

    public bool SupportsConvertPaidEngines => IsSupported(applicationMode.IsPaidEnginesPdfConvertSupported);

    public bool SupportsConvertDocumentsToPdf => IsSupported(applicationMode.IsConvertDocumentsToPdfSupported);

    public bool SupportsEvrotrust => IsSupported(applicationMode.IsEvrotrustSupported);

    public bool SupportsTranslate => IsSupported(applicationMode.IsTranslationSupported);

    public bool SupportsForms => IsSupported(applicationMode.IsEditFormsPdfSupported);

    public bool SupportsRedact => IsSupported(applicationMode.IsRedactSupported);

    public bool SupportsOCR => IsSupported(applicationMode.IsOCRSupported);

    public bool SupportsExportToPdf => IsSupported(applicationMode.IsExportToPdfSupported);

    /// <summary>
    /// Example: CanUpgrade true with the feature unsupported still gives true, so the feature stays
    /// visible to prompt an upgrade; the flag is false only when both are false.
    /// </summary>
    private bool IsSupported(bool featureSupported)
    {
        return applicationMode.CanUpgrade || featureSupported;
    }
}

/// <summary>
/// Functionality support for key-required retail editions.
/// Monetization, drive and account features are available only in a premium mode that is not one-off.
/// </summary>
public class KeyRequiredRetailFunctionalitySupport : FunctionalitySupport
{
    public KeyRequiredRetailFunctionalitySupport(IApplicationMode applicationMode)
        : base(applicationMode)
    {
    }

    public override bool IsMonetizationEnabled => IsSupported;

    public override bool SupportsTelreZo => IsSupported;

    public override bool SupportsAccount => IsSupported;

    /// <summary>
    /// Example: a premium one-off mode gives false, hiding monetization, TelreZo and account
    /// features even though the user has paid.
    /// </summary>
    private bool IsSupported => applicationMode.IsPremium && !applicationMode.IsOneOff;
}
