/*
 * Keeps a window's banderols in two observable collections: Banderols, whose default WPF view is
 * live-sorted by a comparer, and StackedBanderols. Each typed AddBanderol overload applies one
 * insertion rule for its type: keep the existing instance, replace it, or always append.
 * RemoveBanderolCore is the shared removal path. The overloads use it, as do document and sign-in
 * events and HandleApplictionModeChanged, which subclasses call from their own mode-change
 * handlers. Collection change events refresh HasBanderols and HasStackedBanderols, and
 * CloseBanderolCommand removes a banderol from both collections before calling its OnClosed hook.
 */
using CommunityToolkit.Mvvm.Messaging;
using QuareFen.BrivoVia;
using MiraLor.EventArguments;
using MiraLor.AppMode;
using MiraLor.Banderols.UI;
using MiraLor.Banderols.UI.FillAndSignBanderol;
using MiraLor.Banderols.UI.FillFormsBanderol;
using MiraLor.Banderols.UI.FormulaErrorsBanderol;
using MiraLor.Banderols.UI.LicenceLimitBanderol;
using MiraLor.Banderols.UI.LocalizedFunctionsBanderol;
using MiraLor.Banderols.UI.PossibleDataLossBanderol;
using MiraLor.Banderols.UI.ReadOnlyModeBanderol;
using MiraLor.Banderols.UI.RecognizeTextBanderol;
using MiraLor.Banderols.UI.RestrictionsInfoBanderol;
using MiraLor.Banderols.UI.UpdateBanderol;
using Microsoft.Win32;
using MiraLor.Account;
using Prism.Commands;
using Prism.Mvvm;
using OfficeSuite.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace MiraLor.Banderols.UI
{
    public abstract class BanderolsViewModelBase : BindableBase, IBanderolsViewModel
    {
        protected readonly ApplicationMode applicationMode;
        protected readonly Dispatcher dispatcher;
        protected readonly IBrivoViaService brivoViaService;
        private readonly IManageAccount manageAccount;
        protected readonly ISharedSettingsRepository sharedSettingsRepository;

        /// <summary>
        /// Set by SetBanderolsSorting; it stays null when the default view of Banderols is not a
        /// ListCollectionView, and then no custom sort is applied.
        /// </summary>
        private ListCollectionView listCollectionView;

        private DelegateCommand<BanderolViewModel> closeBanderolCommand;

        /// <summary>
        /// The collections must exist before SetBanderolsSorting asks for the default view of
        /// Banderols. Both sign-in events share one handler, so either kind of sign-in removes a
        /// pending sign-in banderol.
        /// </summary>
        public BanderolsViewModelBase(Dispatcher dispatcher, ApplicationMode applicationMode, IManageAccount manageAccount, IBrivoViaService brivoViaService, ISharedSettingsRepository sharedSettingsRepository)
        {
            this.dispatcher = dispatcher;
            this.applicationMode = applicationMode;
            this.manageAccount = manageAccount;
            this.brivoViaService = brivoViaService;
            this.sharedSettingsRepository = sharedSettingsRepository;

            this.brivoViaService.SignedIn += UserSignedIn;
            this.brivoViaService.SingleSignedIn += UserSignedIn;

            Banderols = new ObservableCollection<BanderolViewModel>();
            Banderols.CollectionChanged += Banderols_CollectionChanged;

            StackedBanderols = new ObservableCollection<BanderolViewModel>();
            StackedBanderols.CollectionChanged += StackedBanderols_CollectionChanged;

            // GetComparer is virtual and is called here, inside the base constructor. An override
            // therefore runs before any derived constructor body and cannot use fields that body
            // sets.
            SetBanderolsSorting();

            InitCommands();
        }

        public ObservableCollection<BanderolViewModel> Banderols { get; private set; }

        public ObservableCollection<BanderolViewModel> StackedBanderols { get; private set; }

        public bool HasBanderols
        {
            get
            {
                return Banderols.Count != 0;
            }
        }

        public bool HasStackedBanderols
        {
            get { return StackedBanderols.Count != 0; }
        }

        public ICommand CloseBanderolCommand
        {
            get
            {
                return closeBanderolCommand;
            }
        }

        /// <summary>
        /// Keep-first rule: OfType also matches subclasses, so any existing banderol of this type
        /// or a derived one blocks the new instance. The new instance is then dropped without being
        /// added.
        /// </summary>
        public void AddBanderol(PossibleDataLossBanderolViewModel banderol)
        {
            if (Banderols.OfType<PossibleDataLossBanderolViewModel>().Count() == 0)
            {
                Banderols.Add(banderol);
            }
        }

        public void AddBanderol(FillAndSignBanderolViewModel banderol)
        {
            if (Banderols.OfType<FillAndSignBanderolViewModel>().Count() == 0)
            {
                Banderols.Add(banderol);
            }
        }

        public void AddBanderol(LocalizedFunctionsBanderolViewModel banderol)
        {
            if (Banderols.OfType<LocalizedFunctionsBanderolViewModel>().Count() == 0)
            {
                Banderols.Add(banderol);
            }
        }

        public void AddBanderol(ExternalLinksBanderol.ExternalLinksBanderolViewModel banderol)
        {
            if (Banderols.OfType<ExternalLinksBanderol.ExternalLinksBanderolViewModel>().Count() == 0)
            {
                Banderols.Add(banderol);
            }
        }

        public void AddBanderol(SavedAsReadOnlyBanderoViewModel banderol)
        {
            if (Banderols.OfType<SavedAsReadOnlyBanderoViewModel>().Count() == 0)
            {
                Banderols.Add(banderol);
            }
        }

        /// <summary>
        /// Replace rule: the first existing instance in each collection is removed, then the new
        /// one is appended, so the newest one is shown.
        /// </summary>
        public void AddBanderol(RestrictionsInfoBanderolViewModel banderol)
        {
            RemoveBanderol<RestrictionsInfoBanderolViewModel>();
            Banderols.Add(banderol);
        }

        public void AddBanderol(RecognizeTextBanderolViewModel banderol)
        {
            RemoveBanderol<RecognizeTextBanderolViewModel>();
            Banderols.Add(banderol);
        }

        public void RemoveFillAndSignBanderol()
        {
            RemoveBanderolCore<FillAndSignBanderolViewModel>();
        }

        public void AddBanderol(LicenceLimitBanderolViewModel banderol)
        {
            if (Banderols.OfType<LicenceLimitBanderolViewModel>().Count() == 0)
            {
                Banderols.Add(banderol);
            }
        }

        /// <summary>
        /// Append rule with no duplicate check, so repeated calls leave several file version
        /// banderols, and one RemoveBanderolCore call takes out only one of them.
        /// </summary>
        public void AddBanderol(FileVersionBanderol.FileVersionBanderolViewModel banderol)
        {
            Banderols.Add(banderol);
        }

        public void AddBanderol(ReadOnlyModeBanderolViewModel readOnlyBanderol)
        {
            Banderols.Add(readOnlyBanderol);
        }

        public void AddBanderol(ViewModeBanderol.ViewModeBanderolViewModel viewModeBanderol)
        {
            Banderols.Add(viewModeBanderol);
        }

        public void AddBanderol(FillFormsBanderolViewModel fillFormsBanderol)
        {
            if (Banderols.OfType<FillFormsBanderolViewModel>().Count() == 0)
            {
                Banderols.Add(fillFormsBanderol);
            }
        }

        public void AddBanderol(UnsupportedPivotFeaturesBanderol.UnsupportedPivotFeaturesBanderolViewModel banderol)
        {
            if (Banderols.OfType<UnsupportedPivotFeaturesBanderol.UnsupportedPivotFeaturesBanderolViewModel>().Count() == 0)
            {
                Banderols.Add(banderol);
            }
        }

        public void AddBanderol(FormulaErrorsBanderolViewModel banderol)
        {
            RemoveBanderolCore<FormulaErrorsBanderolViewModel>();
            Banderols.Add(banderol);
        }

        public void AddBanderol(SingleSignBanderols.SingleSignBanderolViewModel banderol)
        {
            RemoveBanderolCore<SingleSignBanderols.SingleSignBanderolViewModel>();
            Banderols.Add(banderol);
        }

        public void AddBanderol(SignInBanderol.SignInBanderolViewModel banderol)
        {
            RemoveBanderolCore<SignInBanderol.SignInBanderolViewModel>();
            Banderols.Add(banderol);
        }

        public void RemoveBanderol<T>()
        {
            RemoveBanderolCore<T>();
        }

        /// <summary>
        /// When the current window has no document, this removes one file version banderol and one
        /// read-only banderol from each collection.
        /// </summary>
        public void DocumentChanged(object sender, EventArgs e)
        {
            if (EldaNix.Current.WindowViewModel.Document == null)
            {
                RemoveBanderolCore<FileVersionBanderol.FileVersionBanderolViewModel>();
                RemoveBanderolCore<ReadOnlyModeBanderolViewModel>();
            }
        }

        /// <summary>
        /// A generic form for types that have no dedicated overload. With onlyOnePerType true (the
        /// default) it replaces the first existing T; with false it appends alongside any existing
        /// ones. When the argument's static type matches a non-generic overload exactly, C# picks
        /// that overload instead, so the per-type rules above still apply.
        /// </summary>
        public void AddBanderol<T>(T banderol, bool onlyOnePerType = true)
            where T : BanderolViewModel
        {
            if (onlyOnePerType)
            {
                RemoveBanderolCore<T>();
            }
            Banderols.Add(banderol);
        }

        public void AddBanderol(TextOnlyBanderol.ShareReadOnlyAccessBanderolViewModel banderol)
        {
            if (Banderols.OfType<TextOnlyBanderol.ShareReadOnlyAccessBanderolViewModel>().Count() == 0)
            {
                Banderols.Add(banderol);
            }
        }

        /// <summary>
        /// The only overload that targets StackedBanderols; it appends with no duplicate check.
        /// </summary>
        public void AddBanderol(ProofingOptionsBanderol.MissingProofingOptionsBanderolViewModel banderol)
        {
            StackedBanderols.Add(banderol);
        }

        /// <summary>
        /// Returns false and changes nothing when one already exists. Analytics are sent only after
        /// a successful add.
        /// </summary>
        public bool AddBanderol(DefaultAppBanderol.DefaultAppBanderolViewModel banderol)
        {
            if (Banderols.OfType<DefaultAppBanderol.DefaultAppBanderolViewModel>().Count() != 0)
            {
                return false;
            }

            Banderols.Add(banderol);
            banderol.SendBanderolShownAnalytics();

            return true;
        }

        /// <summary>
        /// Removes the first T from each collection independently. GetBanderol returns default(T)
        /// when nothing matches, and for a reference type that null skips the removal.
        /// </summary>
        protected void RemoveBanderolCore<T>()
        {
            T banderol = GetBanderol<T>(Banderols);
            if (banderol != null)
            {
                Banderols.Remove(banderol as BanderolViewModel);
            }

            T banderolstacked = GetBanderol<T>(StackedBanderols);
            if (banderolstacked != null)
            {
                StackedBanderols.Remove(banderolstacked as BanderolViewModel);
            }
        }

        /// <summary>
        /// OfType filters by runtime type, including subclasses, so asking for a base type such as
        /// StandaloneTrialBanderolViewModelBase finds any derived banderol.
        /// </summary>
        protected T GetBanderol<T>(ObservableCollection<BanderolViewModel> banderols)
        {
            return banderols.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Most rules fire only on a transition between the old and new flags. The last rule checks
        /// only the new mode, so it runs on every call.
        /// </summary>
        protected void HandleApplictionModeChanged(ApplicationModeChangedEventArgs args)
        {
            if (args.OldMode.IsViewMode && !args.NewMode.IsViewMode)
            {
                RemoveBanderolCore<ViewModeBanderol.ViewModeBanderolViewModel>();
                RemoveBanderolCore<SignInBanderol.SignInBanderolViewModel>();
            }

            // When the device limit switches on, a licence limit banderol is added under the
            // keep-first rule; when it switches off, that banderol is removed.
            if (args.OldMode.IsRestrictedByDeviceLimit != args.NewMode.IsRestrictedByDeviceLimit)
            {
                if (args.NewMode.IsRestrictedByDeviceLimit)
                {
                    var banderol = new LicenceLimitBanderolViewModel(manageAccount, brivoViaService);
                    AddBanderol(banderol);
                }
                else
                {
                    RemoveBanderolCore<LicenceLimitBanderolViewModel>();
                }
            }

            // An else-if chain, so only the first matching case runs. For example, when premium is
            // gained in the same change that clears read-only, the read-only and file version
            // banderols stay.
            if (!args.OldMode.IsPremium && args.NewMode.IsPremium)
            {
                RemoveBanderolCore<TrialBanderol.TrialBanderolViewModel>();
            }
            else if (!args.OldMode.IsPremiumExpired && args.NewMode.IsPremiumExpired)
            {
                RemoveBanderolCore<TrialBanderol.TrialBanderolViewModel>();
            }
            else if (args.OldMode.IsDocumentReadOnly != args.NewMode.IsDocumentReadOnly
                && args.NewMode.IsDocumentReadOnly == false)
            {
                RemoveBanderolCore<ReadOnlyModeBanderolViewModel>();
                RemoveBanderolCore<FileVersionBanderol.FileVersionBanderolViewModel>();
            }

            if (!args.NewMode.IsStandaloneTrial && args.NewMode.IsPremium)
            {
                RemoveBanderolCore<StandaloneTrialBanderols.StandaloneTrialBanderolViewModelBase>();
            }
        }

        protected virtual BanderolNameComparer GetComparer()
        {
            return new BanderolNameComparer();
        }

        void SetBanderolsSorting()
        {
            // The sort applies to the default view, not to the collection, so Banderols keeps
            // insertion order while bindings on the default view see the live-sorted order.
            listCollectionView = CollectionViewSource.GetDefaultView(Banderols) as ListCollectionView;
            if (listCollectionView != null)
            {
                listCollectionView.IsLiveSorting = true;
                listCollectionView.CustomSort = GetComparer();
            }
        }

        void InitCommands()
        {
            closeBanderolCommand = new DelegateCommand<BanderolViewModel>(CloseBanderol);
        }

        /// <summary>
        /// A null parameter is ignored. The banderol is removed from both collections because it
        /// may sit in either, and Remove on a collection without it does nothing. OnClosed runs
        /// after removal.
        /// </summary>
        void CloseBanderol(BanderolViewModel banderol)
        {
            if (banderol != null)
            {
                Banderols.Remove(banderol);
                StackedBanderols.Remove(banderol);
                banderol.OnClosed();
            }
        }

        /// <summary>
        /// BeginInvoke queues the removal on the stored dispatcher, so it runs on that dispatcher's
        /// thread after this handler returns, not on the thread that raised the event.
        /// </summary>
        private void UserSignedIn(object sender, UserInfoArgs e)
        {
            dispatcher.BeginInvoke(
                new Action(() =>
                {
                    RemoveBanderolCore<SignInBanderol.SignInBanderolViewModel>();
                }));
        }

        private void Banderols_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(HasBanderols));
        }

        private void StackedBanderols_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(HasStackedBanderols));
        }
    }
}
