/*
 * Contract for the view model that keeps the visible banderols in an observable collection and
 * adds or removes them. Many banderol types have their own AddBanderol overload, chosen at compile
 * time by the argument's static type. A generic overload accepts any BanderolViewModel subtype.
 * Removal goes by type through RemoveBanderol<T>, or through the separate fill-and-sign remover,
 * and CloseBanderolCommand serves closing from the UI.
 */
using MiraLor.Banderols.UI.DefaultAppBanderol;
using MiraLor.Banderols.UI.ExternalLinksBanderol;
using MiraLor.Banderols.UI.FileVersionBanderol;
using MiraLor.Banderols.UI.FillAndSignBanderol;
using MiraLor.Banderols.UI.FillFormsBanderol;
using MiraLor.Banderols.UI.FormulaErrorsBanderol;
using MiraLor.Banderols.UI.LicenceLimitBanderol;
using MiraLor.Banderols.UI.LocalizedFunctionsBanderol;
using MiraLor.Banderols.UI.PossibleDataLossBanderol;
using MiraLor.Banderols.UI.ProofingOptionsBanderol;
using MiraLor.Banderols.UI.ReadOnlyModeBanderol;
using MiraLor.Banderols.UI.RecognizeTextBanderol;
using MiraLor.Banderols.UI.RestrictionsInfoBanderol;
using MiraLor.Banderols.UI.SignInBanderol;
using MiraLor.Banderols.UI.SingleSignBanderols;
using MiraLor.Banderols.UI.TextOnlyBanderol;
using MiraLor.Banderols.UI.UnsupportedPivotFeaturesBanderol;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace MiraLor.Banderols.UI
{
    public interface IBanderolsViewModel
    {
        void AddBanderol(ShareReadOnlyAccessBanderolViewModel banderol);
        
        void AddBanderol(MissingProofingOptionsBanderolViewModel banderol);

        void RemoveFillAndSignBanderol();

        /// <summary>
        /// Removal is keyed by the type argument rather than by an instance, so a caller needs no
        /// reference to the banderol it removes.
        /// </summary>
        void RemoveBanderol<T>();

        ICommand CloseBanderolCommand { get; }

        /// <summary>
        /// Because this is an ObservableCollection, each addition or removal raises
        /// CollectionChanged, which bound UI can follow.
        /// </summary>
        ObservableCollection<BanderolViewModel> Banderols { get; }

        void AddBanderol(LicenceLimitBanderolViewModel banderol);

        void AddBanderol(SavedAsReadOnlyBanderoViewModel banderol);

        void AddBanderol(SingleSignBanderolViewModel banderol);

        void AddBanderol(SignInBanderolViewModel banderol);

        void AddBanderol(ReadOnlyModeBanderolViewModel readOnlyBanderol);

        void AddBanderol(FillAndSignBanderolViewModel banderol);

        void AddBanderol(FileVersionBanderolViewModel banderol);

        void AddBanderol(PossibleDataLossBanderolViewModel banderol);

        void AddBanderol(LocalizedFunctionsBanderolViewModel banderol);

        void AddBanderol(ExternalLinksBanderolViewModel banderol);

        void AddBanderol(RestrictionsInfoBanderolViewModel banderol);

        void AddBanderol(RecognizeTextBanderolViewModel banderol);

        void AddBanderol(UnsupportedPivotFeaturesBanderolViewModel banderol);

        void AddBanderol(FormulaErrorsBanderolViewModel banderol);

        void AddBanderol(FillFormsBanderolViewModel banderol);

        /// <summary>
        /// The (object, EventArgs) signature matches EventHandler, so this method can be subscribed
        /// directly to a document-change event.
        /// </summary>
        void DocumentChanged(object sender, EventArgs e);

        /// <summary>
        /// Unlike the other AddBanderol overloads, this one returns a bool result to its caller.
        /// </summary>
        bool AddBanderol(DefaultAppBanderolViewModel banderol);

        /// <summary>
        /// When an argument's static type matches a dedicated overload exactly, C# prefers that
        /// non-generic overload, so only other subtypes reach this one. A call that omits
        /// onlyOnePerType passes true.
        /// </summary>
        void AddBanderol<T>(T banderol, bool onlyOnePerType = true) where T : BanderolViewModel;
    }
}
