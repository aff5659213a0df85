/*
 * Code-behind for a dialog that collects document security settings: open and owner passwords, a
 * permission set, metadata encryption and the encryption algorithm. The caller sets these through
 * the public properties, the dialog's nested view model holds them as its DataContext, and the
 * caller reads them back after OK. When the dialog loads it takes a snapshot of the values. Apply
 * is allowed only when something differs from that snapshot and any required password is non-empty
 * and typed the same twice. Permissions are converted between a flags value and checkbox/combo
 * index state in both directions.
 */
using OfficeSuite.Localization;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using PDF;

namespace PDFApp.Dialogs
{
    using PDF.Outline;

    /// <summary>
    /// Interaction logic for SecuritySettingsDialog.xaml
    /// </summary>
    public partial class SecuritySettingsDialog : MiraLor.DialogWindowBase
    {
        /// <summary>
        /// Each member except None is a single bit, so they can be combined with | and tested with
        /// &amp;. All is 4|8|16|32|1024|2048 = 3132. It leaves out FillInFormFields and
        /// ExtractInSupportOfAccessibility, though the Permissions setter still reports form
        /// filling as allowed whenever CreateAnnotations is set.
        /// </summary>
        public enum PermissionFlags : int
        {
            None = 0,
            Print = 4,
            GeneralModify = 8,
            Extract = 16,
            CreateAnnotations = 32,
            FillInFormFields = 256,
            ExtractInSupportOfAccessibility = 512,
            AssembleDocument = 1024,
            PrintHighQuality = 2048,

            All = Print | GeneralModify | Extract | CreateAnnotations
                    | AssembleDocument | PrintHighQuality
        }

        /// <summary>
        /// View model behind the dialog. Every property setter raises its own change notification
        /// and then one for CanApplyChanges, so the apply state is re-checked after each edit.
        /// </summary>
        private class UserRightsViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// Property-name strings used for the change notifications. They must match the public
            /// property names for bindings to refresh.
            /// </summary>
            private static readonly String IsOpenPasswordRequiredPropertyName = "IsOpenPasswordRequired";
            private static readonly String IsOwnerPasswordRequiredPropertyName = "IsOwnerPasswordRequired";
            private static readonly String CanApplyChangesPropertyName = "CanApplyChanges";
            private static readonly String OpenPassword1PropertyName = "OpenPassword1";
            private static readonly String OpenPassword2PropertyName = "OpenPassword2";
            private static readonly String OwnerPassword1PropertyName = "OwnerPassword1";
            private static readonly String OwnerPassword2PropertyName = "OwnerPassword2";
            private static readonly String EncryptMetadataPropertyName = "EncryptMetadata";
            private static readonly String PrintPermissionIndexPropertyName = "PrintPermissionIndex";
            private static readonly String ExtractContentPermissionIndexPropertyName = "ExtractContentPermissionIndex";
            private static readonly String EncryptionAlgorithmPropertyName = "EncryptionAlgorithm";

            private bool mIsOpenPasswordRequired;
            private bool mIsOwnerPasswordRequired;
            private bool mEncryptMetadata;
            private int mPrintPermissionIndex;
            private int mExtractContentPermissionIndex;
            /// <summary>
            /// Passwords start empty, not null, so the Length checks in CanApplyChanges do not need
            /// a null test.
            /// </summary>
            private string mOpenPassword1 = "";
            private string mOpenPassword2 = "";
            private string mOwnerPassword1 = "";
            private string mOwnerPassword2 = "";
            /// <summary>
            /// Defaults allow every checkbox permission and use AESV2. The constructor then
            /// overwrites them with PermissionFlags.All.
            /// </summary>
            private bool mFillInFormFieldsPermission = true;
            private bool mAssembleDocumentPermission = true;
            private bool mCreateAnnotationsPermission = true;
            private bool mEditContentPermission = true;
            private PDF.CryptMethod mEncryptionAlgorithm = PDF.CryptMethod.AESV2;

            /// <summary>
            /// Snapshot taken by UpdateInnitalValues. IsModified compares the current values
            /// against it.
            /// </summary>
            private string mInitialOpenPassword;
            private string mInitialOwnerPassword;
            private bool mInitialEncryptMetadata;
            private bool mInitialFillInFormFieldsPermission;
            private bool mInitialAssembleDocumentPermission;
            private bool mInitialCreateAnnotationsPermission;
            private bool mInitialEditContentPermission;
            private int mInitialPrintPermissionIndex;
            private int mInitialExtractContentPermissionIndex;
            PDF.CryptMethod mInitialEncryptionAlgorithm;

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Raises the named property and then CanApplyChanges. When the name is CanApplyChanges
            /// itself, the event is raised only once.
            /// </summary>
            private void NotifyPropertyChanged(String property)
            {
                if (property != CanApplyChangesPropertyName)
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(CanApplyChangesPropertyName));
            }

            public bool IsOpenPasswordRequired
            {
                get { return mIsOpenPasswordRequired; }
                set
                {
                    mIsOpenPasswordRequired = value;
                    NotifyPropertyChanged(IsOpenPasswordRequiredPropertyName);
                }
            }

            public String OpenPassword1
            {
                get { return mOpenPassword1; }
                set
                {
                    mOpenPassword1 = value;
                    NotifyPropertyChanged(OpenPassword1PropertyName);
                }
            }

            public String OpenPassword2
            {
                get { return mOpenPassword2; }
                set
                {
                    mOpenPassword2 = value;
                    NotifyPropertyChanged(OpenPassword2PropertyName);
                }
            }

            public bool IsOwnerPasswordRequired
            {
                get { return mIsOwnerPasswordRequired; }
                set
                {
                    mIsOwnerPasswordRequired = value;
                    NotifyPropertyChanged(IsOwnerPasswordRequiredPropertyName);
                }
            }

            public String OwnerPassword1
            {
                get { return mOwnerPassword1; }
                set
                {
                    mOwnerPassword1 = value;
                    NotifyPropertyChanged(OwnerPassword1PropertyName);
                }
            }

            public String OwnerPassword2
            {
                get { return mOwnerPassword2; }
                set
                {
                    mOwnerPassword2 = value;
                    NotifyPropertyChanged(OwnerPassword2PropertyName);
                }
            }

            /// <summary>
            /// False until something differs from the snapshot. For each required password, the
            /// first entry must also be non-empty and equal to its confirmation. For example,
            /// requiring an open password with "abc" and "abd" keeps apply disabled.
            /// </summary>
            public Boolean CanApplyChanges
            {
                get
                {
                    if (!IsModified)
                        return false;

                    if (IsOpenPasswordRequired)
                    {
                        if (mOpenPassword1.Length == 0)
                            return false;

                        if (mOpenPassword1 != mOpenPassword2)
                            return false;
                    }

                    if (IsOwnerPasswordRequired)
                    {
                        if (mOwnerPassword1.Length == 0)
                            return false;

                        if (mOwnerPassword1 != mOwnerPassword2)
                            return false;
                    }
                    return true;
                }
            }

            public bool EncryptMetadata
            {
                get { return mEncryptMetadata; }
                set
                {
                    mEncryptMetadata = value;
                    NotifyPropertyChanged(EncryptMetadataPropertyName);
                }
            }

            public PDF.CryptMethod EncryptionAlgorithm
            {
                get { return mEncryptionAlgorithm; }
                set
                {
                    mEncryptionAlgorithm = value;
                    NotifyPropertyChanged(EncryptionAlgorithmPropertyName);
                }
            }

            /// <summary>
            /// Also notifies AssembleDocumentPermission, because that getter reads this field.
            /// </summary>
            public bool EditContentPermission
            {
                get { return mEditContentPermission; }
                set
                {
                    mEditContentPermission = value;
                    NotifyPropertyChanged("EditContentPermission");
                    NotifyPropertyChanged("AssembleDocumentPermission");
                }
            }

            public bool AssembleDocumentPermission
            {
                // Reads true whenever edit content is allowed, whatever its own field holds.
                get { return mAssembleDocumentPermission || mEditContentPermission; }
                set
                {
                    mAssembleDocumentPermission = value;
                    NotifyPropertyChanged("AssembleDocumentPermission");
                }
            }

            public bool FillInFormFieldsPermission
            {
                // Reads true whenever creating annotations is allowed, whatever its own field
                // holds.
                get { return mFillInFormFieldsPermission || mCreateAnnotationsPermission; }
                set
                {
                    mFillInFormFieldsPermission = value;
                    NotifyPropertyChanged("FillInFormFieldsPermission");
                }
            }

            /// <summary>
            /// Also notifies FillInFormFieldsPermission, because that getter reads this field.
            /// </summary>
            public bool CreateAnnotationsPermission
            {
                get { return mCreateAnnotationsPermission; }
                set
                {
                    mCreateAnnotationsPermission = value;
                    NotifyPropertyChanged("CreateAnnotationsPermission");
                    NotifyPropertyChanged("FillInFormFieldsPermission");
                }
            }

            /// <summary>
            /// Index into PrintingValues: 0 none, 1 print, 2 high-quality print.
            /// </summary>
            public int PrintPermissionIndex
            {
                get { return mPrintPermissionIndex; }
                set
                {
                    mPrintPermissionIndex = value;
                    NotifyPropertyChanged(PrintPermissionIndexPropertyName);
                }
            }

            /// <summary>
            /// Index into ExtractionValues: 0 none, 1 accessibility extraction, 2 full extraction.
            /// The Permissions property maps these to flags.
            /// </summary>
            public int ExtractContentPermissionIndex
            {
                get { return mExtractContentPermissionIndex; }
                set
                {
                    mExtractContentPermissionIndex = value;
                    NotifyPropertyChanged(ExtractContentPermissionIndexPropertyName);
                }
            }

            /// <summary>
            /// Records the current values as the baseline for IsModified. It then raises
            /// CanApplyChanges, which turns false until the user changes something.
            /// </summary>
            internal void UpdateInnitalValues()
            {
                mInitialOpenPassword                   = OpenPassword1;
                mInitialOwnerPassword                  = OwnerPassword1;
                mInitialEncryptMetadata                = EncryptMetadata;
                // Stores the combined getter values, so the baseline matches what the checkboxes
                // display.
                mInitialFillInFormFieldsPermission     = FillInFormFieldsPermission;
                mInitialAssembleDocumentPermission     = AssembleDocumentPermission;
                mInitialCreateAnnotationsPermission    = CreateAnnotationsPermission;
                mInitialEditContentPermission          = EditContentPermission;
                mInitialPrintPermissionIndex           = PrintPermissionIndex;
                mInitialExtractContentPermissionIndex  = ExtractContentPermissionIndex;
                mInitialEncryptionAlgorithm = EncryptionAlgorithm;

                NotifyPropertyChanged(CanApplyChangesPropertyName);
            }

            /// <summary>
            /// Checks every snapshotted value against its current value. Passwords count only
            /// through their first entry and the required switch.
            /// </summary>
            private bool IsModified
            {
                get
                {
                    if (mInitialAssembleDocumentPermission != AssembleDocumentPermission)
                        return true;

                    if (mInitialCreateAnnotationsPermission != CreateAnnotationsPermission)
                        return true;

                    if (mInitialEncryptMetadata != EncryptMetadata)
                        return true;

                    if (mInitialExtractContentPermissionIndex != ExtractContentPermissionIndex)
                        return true;

                    if (mInitialFillInFormFieldsPermission != FillInFormFieldsPermission)
                        return true;

                    if (mInitialPrintPermissionIndex != PrintPermissionIndex)
                        return true;

                    if (mInitialEditContentPermission != EditContentPermission)
                        return true;

                    if (mInitialEncryptionAlgorithm != EncryptionAlgorithm)
                        return true;

                    // An initial password counts as set only when it is non-empty. Turning the
                    // requirement off, or typing a different first entry, is a change.
                    if (mInitialOpenPassword != null && mInitialOpenPassword.Length > 0)
                    {
                        if (!IsOpenPasswordRequired || mInitialOpenPassword != OpenPassword1)
                            return true;
                    }
                    else
                    {
                        // No initial password: turning the requirement on is a change, even before
                        // anything is typed.
                        if (IsOpenPasswordRequired)
                            return true;
                    }

                    if (mInitialOwnerPassword != null && mInitialOwnerPassword.Length > 0)
                    {
                        if (!IsOwnerPasswordRequired || mInitialOwnerPassword != OwnerPassword1)
                            return true;
                    }
                    else
                    {
                        if (IsOwnerPasswordRequired)
                            return true;
                    }

                    return false;
                }
            }

            /// <summary>
            /// Item order is the index mapping used by Permissions: 0 none, 1 print, 2 high quality
            /// print. The localized keys follow that order.
            /// </summary>
            private BindingList<String> printingValues = new BindingList<String>() { LocalizersRegistry.Localize("UserRightsPrintingCombo_None"),
                                                                                      LocalizersRegistry.Localize("UserRightsPrintingCombo_Low"),
                                                                                      LocalizersRegistry.Localize("UserRightsPrintingCombo_Hight")  };

            public BindingList<String> PrintingValues { get { return (printingValues); } }

            private BindingList<String> extractionValues = new BindingList<String>() { LocalizersRegistry.Localize("UserRightsExtractionCombo_None"),
                                                                                        LocalizersRegistry.Localize("UserRightsExtractionCombo_Extract"),
                                                                                        LocalizersRegistry.Localize("UserRightsExtractionCombo_Copy") };

            public BindingList<String> ExtractionValues { get { return (extractionValues); } }

            /// <summary>
            /// Display texts for the algorithm choices. How an entry maps to a CryptMethod value is
            /// not set here.
            /// </summary>
            private BindingList<String> encryptionValues = new BindingList<String>() { LocalizersRegistry.Localize("EncryptionAlgorithmCombo_V2"),
                                                                                        LocalizersRegistry.Localize("EncryptionAlgorithmCombo_AESV2"),
                                                                                        LocalizersRegistry.Localize("EncryptionAlgorithmCombo_AESV3") };

            public BindingList<String> EncryptionValues { get { return (encryptionValues); } }
        }

        public bool WarnWhenUserPasswordIsEmpty { get; set; }

        /// <summary>
        /// DataContext is created before anything else, because Permissions and every public
        /// property go through Model. The Permissions setter only touches the model, so it can run
        /// before InitializeComponent.
        /// </summary>
        public SecuritySettingsDialog()
        {
            DataContext = new UserRightsViewModel();
            Permissions = PermissionFlags.All;
            WarnWhenUserPasswordIsEmpty = false;
            InitializeComponent();
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            // When the warning is enabled and no open password is required, anything but Yes in
            // the prompt keeps the dialog open with nothing applied.
            if (WarnWhenUserPasswordIsEmpty == true && Model.IsOpenPasswordRequired == false)
            {
                if(MiraLor.GaldeTixResult.Yes != MiraLor.GaldeTix.Show(
                    LocalizersRegistry.Localize("MissingUserPasswordWarning"),
                    LocalizersRegistry.Localize("SecurityWarningTitle"),
                    MiraLor.GaldeTixButton.YesNo))
                {
                    return;
                }
            }
               
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Password boxes are matched to model fields by control name. This handler is the only
        /// place in this class where the model's password texts are written.
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            if (passwordBox.Name == OpenPassword1.Name)
                Model.OpenPassword1 = (sender as PasswordBox).Password;
            else if (passwordBox.Name == OpenPassword2.Name)
                Model.OpenPassword2 = (sender as PasswordBox).Password;
            else if (passwordBox.Name == OwnerPassword1.Name)
                Model.OwnerPassword1 = (sender as PasswordBox).Password;
            else if (passwordBox.Name == OwnerPassword2.Name)
                Model.OwnerPassword2 = (sender as PasswordBox).Password;
        }

        /// <summary>
        /// Null if DataContext is replaced with something other than the view model, and every
        /// public property depends on it.
        /// </summary>
        private UserRightsViewModel Model
        {
            get { return DataContext as UserRightsViewModel; }
        }

        /// <summary>
        /// Returns "" when no open password is required, even if text was typed. A null or empty
        /// value is ignored, so this setter cannot clear a password.
        /// </summary>
        public String UserPassword
        {
            get { return Model.IsOpenPasswordRequired ? Model.OpenPassword1 : ""; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    Model.IsOpenPasswordRequired = true;
                    // Only the boxes are filled here. The model's password text comes from
                    // OnPasswordChanged, and the named boxes must already exist, so call this
                    // after construction.
                    OpenPassword1.Password = value;
                    OpenPassword2.Password = value;
                }
            }
        }

        public String OwnerPassword
        {
            // Returns "" when no owner password is required. A null or empty value is ignored, as
            // with UserPassword.
            get { return Model.IsOwnerPasswordRequired ? Model.OwnerPassword1 : ""; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    Model.IsOwnerPasswordRequired = true;
                    OwnerPassword1.Password = value;
                    OwnerPassword2.Password = value;
                }
            }
        }
  
        public PermissionFlags Permissions
        {
            // Builds the flags from the checkbox values, which use the combined getters, and from
            // the two combo indexes. An index outside 0–2 throws IndexOutOfRangeException.
            get
            {
                PermissionFlags permissions = PermissionFlags.None;

                if (Model.CreateAnnotationsPermission)
                    permissions |= PermissionFlags.CreateAnnotations;

                if (Model.FillInFormFieldsPermission)
                    permissions |= PermissionFlags.FillInFormFields;

                if (Model.EditContentPermission)
                    permissions |= PermissionFlags.GeneralModify;

                if (Model.AssembleDocumentPermission)
                    permissions |= PermissionFlags.AssembleDocument;

                switch (Model.ExtractContentPermissionIndex)
                {
                    case 0: break;
                    case 1: permissions |= PermissionFlags.ExtractInSupportOfAccessibility; break;
                    case 2: permissions |= PermissionFlags.Extract; break;
                    default: throw new IndexOutOfRangeException();
                }

                switch (Model.PrintPermissionIndex)
                {
                    case 0: break;
                    case 1: permissions |= PermissionFlags.Print; break;
                    // High-quality printing also sets Print, so index 2 yields 4 | 2048 = 2052.
                    case 2: permissions |= PermissionFlags.Print | PermissionFlags.PrintHighQuality; break;
                    default: throw new IndexOutOfRangeException();
                }

                return permissions;
            }
            set
            {
                // Each flag sets a checkbox value. Assemble and form filling are also enabled by
                // their implying flags. For All (3132): every checkbox is true, print index is 2
                // and extract index is 2.
                Model.CreateAnnotationsPermission = (value & PermissionFlags.CreateAnnotations) != 0;
                Model.EditContentPermission = (value & PermissionFlags.GeneralModify) != 0;
                Model.AssembleDocumentPermission = (value & (PermissionFlags.AssembleDocument | PermissionFlags.GeneralModify)) != 0;
                Model.FillInFormFieldsPermission = (value & (PermissionFlags.FillInFormFields | PermissionFlags.CreateAnnotations)) != 0;

                // PrintHighQuality alone still selects index 2, and reading the property back then
                // adds Print as well.
                if ((value & (PermissionFlags.Print | PermissionFlags.PrintHighQuality)) != 0)
                {
                    if ((value & PermissionFlags.PrintHighQuality) != 0)
                        Model.PrintPermissionIndex = 2;
                    else
                        Model.PrintPermissionIndex = 1;
                }
                else
                    Model.PrintPermissionIndex = 0;

                // Full extraction takes priority over accessibility extraction when both bits are
                // set.
                if ((value & PermissionFlags.Extract) != 0)
                    Model.ExtractContentPermissionIndex = 2;
                else if ((value & PermissionFlags.ExtractInSupportOfAccessibility) != 0)
                    Model.ExtractContentPermissionIndex = 1;
                else
                    Model.ExtractContentPermissionIndex = 0;
            }
        }

        public bool EncryptMetadata
        {
            get { return Model.EncryptMetadata; }
            set { Model.EncryptMetadata = value; }
        }

        public CryptMethod EncryptionAlgorithm
        {
            get { return Model.EncryptionAlgorithm; }
            set { Model.EncryptionAlgorithm = value; }
        }
        
        /// <summary>
        /// Loaded event handler of the dialog. 
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Taking the snapshot on load means values the caller set before showing the dialog
            // become the baseline, so apply stays disabled until the user edits.
            Model.UpdateInnitalValues();
        }
    }
}
