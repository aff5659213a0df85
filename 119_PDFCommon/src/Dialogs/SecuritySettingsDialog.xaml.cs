/*
 * Code-behind of a modal dialog that edits a PDF's passwords, encryption settings and user
 * permissions. All state lives in a private UserRightsViewModel set as DataContext, and the
 * dialog's public properties translate between that model and callers. Permissions packs
 * checkboxes and two combo-box indices into PermissionFlags bits and unpacks them again. Callers
 * set initial values before the window loads; OnLoaded then snapshots them, so CanApplyChanges
 * turns true only for a modified set of values whose required passwords are consistent. OnOK can
 * warn about a missing open password before closing with DialogResult true.
 */
using System;
using System.Windows.Controls;
using System.ComponentModel;
using QuareFen.Wpf.Dialogs;
using MiraLor;

namespace PDFCommon.Dialogs
{
    public partial class SecuritySettingsDialog : DialogWindow
    {
        #region class UserRightsViewModel

        /// <summary>
        /// Permissions combines these flags with |, so each member other than None and All must
        /// remain a distinct single bit.
        /// </summary>
        public enum PermissionFlags : int
        {
            None = 0,

            Print = 4,
            GeneralModify = 8,
            Extract = 0x0010,
            CreateAnnotations = 0x0020,
            FillInFormFields = 0x0100,
            ExtractInSupportOfAccessibility = 0x0200,
            AssembleDocument = 0x0400,
            PrintHighQuality = 0x0800,
            /// <summary>
            /// All leaves out FillInFormFields and ExtractInSupportOfAccessibility. Even so, the
            /// constructor's Permissions = All reads back with FillInFormFields set, because the
            /// setter derives form filling from CreateAnnotations.
            /// </summary>
            All = Extract | Print | PrintHighQuality | GeneralModify | CreateAnnotations | AssembleDocument
        };

        /// <summary>
        /// Binding source for the dialog. Each setter stores its value and raises change
        /// notifications, and IsModified compares the current values with the snapshot taken by
        /// UpdateInnitalValues.
        /// </summary>
        class UserRightsViewModel : INotifyPropertyChanged
        {
            #region PropertyChanged Members

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Raises PropertyChanged for the named property and then always for CanApplyChanges,
            /// so the apply state is re-evaluated after every change. Passing CanApplyChanges
            /// itself raises the event only once.
            /// </summary>
            private void NotifyPropertyChanged(string property)
            {
                if (property != CanApplyChangesPropertyName)
                {
                    if (PropertyChanged != null) //NOSONAR
                        PropertyChanged(this, new PropertyChangedEventArgs(property));
                }
                if (PropertyChanged != null) //NOSONAR
                    PropertyChanged(this, new PropertyChangedEventArgs(CanApplyChangesPropertyName));

            }

            /// <summary>
            /// These names are passed to NotifyPropertyChanged; each must equal its property's
            /// name, or bindings will not update.
            /// </summary>
            static readonly string IsOpenPasswordRequiredPropertyName = "IsOpenPasswordRequired";
            static readonly string IsOwnerPasswordRequiredPropertyName = "IsOwnerPasswordRequired";
            static readonly string CanApplyChangesPropertyName = "CanApplyChanges";
            static readonly string OpenPassword1PropertyName = "OpenPassword1";
            static readonly string OpenPassword2PropertyName = "OpenPassword2";
            static readonly string OwnerPassword1PropertyName = "OwnerPassword1";
            static readonly string OwnerPassword2PropertyName = "OwnerPassword2";
            static readonly string EncryptMetadataPropertyName = "EncryptMetadata";
            static readonly string PrintPermissionIndexPropertyName = "PrintPermissionIndex";
            static readonly string ExtractContentPermissionIndexPropertyName = "ExtractContentPermissionIndex";
            static readonly string EncryptionAlgorithmPropertyName = "EncryptionAlgorithm";

            #endregion

            #region PropertySetters

            private bool mIsOpenPasswordRequired;
            public bool IsOpenPasswordRequired
            {
                get { return mIsOpenPasswordRequired; }
                set
                {
                    mIsOpenPasswordRequired = value;
                    NotifyPropertyChanged(IsOpenPasswordRequiredPropertyName);
                }
            }

            /// <summary>
            /// The password fields start as empty strings rather than null, which CanApplyChanges
            /// relies on when it reads Length.
            /// </summary>
            private string mOpenPassword1 = "";
            public string OpenPassword1
            {
                get { return mOpenPassword1; }
                set
                {
                    mOpenPassword1 = value;
                    NotifyPropertyChanged(OpenPassword1PropertyName);
                }
            }

            private string mOpenPassword2 = "";
            public string OpenPassword2
            {
                get { return mOpenPassword2; }
                set
                {
                    mOpenPassword2 = value;
                    NotifyPropertyChanged(OpenPassword2PropertyName);
                }
            }

            private bool mIsOwnerPasswordRequired;
            public bool IsOwnerPasswordRequired
            {
                get { return mIsOwnerPasswordRequired; }
                set
                {
                    mIsOwnerPasswordRequired = value;
                    NotifyPropertyChanged(IsOwnerPasswordRequiredPropertyName);
                }
            }

            private string mOwnerPassword1 = "";
            public string OwnerPassword1
            {
                get { return mOwnerPassword1; }
                set
                {
                    mOwnerPassword1 = value;
                    NotifyPropertyChanged(OwnerPassword1PropertyName);
                }
            }

            private string mOwnerPassword2 = "";
            public string OwnerPassword2
            {
                get { return mOwnerPassword2; }
                set
                {
                    mOwnerPassword2 = value;
                    NotifyPropertyChanged(OwnerPassword2PropertyName);
                }
            }

            /// <summary>
            /// False until something differs from the snapshot. After that, each required password
            /// must be non-empty and equal to its confirmation. Example: starting with no open
            /// password, requiring one with "abc" and "abd" gives false, while "abc" twice gives
            /// true if no owner password is required.
            /// </summary>
            public bool CanApplyChanges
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

            private bool mEncryptMetadata;
            public bool EncryptMetadata
            {
                get
                {
                    return mEncryptMetadata;
                }
                set
                {
                    mEncryptMetadata = value;
                    NotifyPropertyChanged(EncryptMetadataPropertyName);
                }
            }

            /// <summary>
            /// Starts as AESV2 unless a caller sets EncryptionAlgorithm before the snapshot is
            /// taken.
            /// </summary>
            private PDF.CryptMethod mEncryptionAlgorithm = PDF.CryptMethod.AESV2;
            public PDF.CryptMethod EncryptionAlgorithm
            {
                get
                {
                    return mEncryptionAlgorithm;
                }
                set
                {
                    mEncryptionAlgorithm = value;
                    NotifyPropertyChanged(EncryptionAlgorithmPropertyName);
                }
            }

            private bool mEditContentPermission = true;
            public bool EditContentPermission
            {
                get
                {
                    return mEditContentPermission;
                }
                set
                {
                    mEditContentPermission = value;

                    // AssembleDocumentPermission's getter reads mEditContentPermission, so that
                    // name is notified too.
                    NotifyPropertyChanged("EditContentPermission");
                    NotifyPropertyChanged("AssembleDocumentPermission");
                }
            }

            private bool mAssembleDocumentPermission = true;
            public bool AssembleDocumentPermission
            {
                get
                {
                    // Edit permission implies assembly. With the stored flag false and
                    // EditContentPermission true this reads true, and setting it false has no
                    // visible effect until editing is turned off.
                    return mAssembleDocumentPermission || mEditContentPermission;
                }
                set
                {
                    mAssembleDocumentPermission = value;

                    NotifyPropertyChanged("AssembleDocumentPermission");
                }
            }

            private bool mFillInFormFieldsPermission = true;
            public bool FillInFormFieldsPermission
            {
                get
                {
                    // Annotation permission implies form filling, in the same way that edit
                    // permission implies assembly above.
                    return mFillInFormFieldsPermission || mCreateAnnotationsPermission;
                }
                set
                {
                    mFillInFormFieldsPermission = value;

                    NotifyPropertyChanged("FillInFormFieldsPermission");
                }
            }

            private bool mCreateAnnotationsPermission = true;
            public bool CreateAnnotationsPermission
            {
                get
                {
                    return mCreateAnnotationsPermission;
                }
                set
                {
                    mCreateAnnotationsPermission = value;

                    // FillInFormFieldsPermission is also notified because its getter reads
                    // mCreateAnnotationsPermission.
                    NotifyPropertyChanged("CreateAnnotationsPermission");
                    NotifyPropertyChanged("FillInFormFieldsPermission");
                }
            }

            /// <summary>
            /// Index into PrintingValues. Permissions accepts only 0 to 2 and throws
            /// IndexOutOfRangeException for any other value.
            /// </summary>
            private int mPrintPermissionIndex;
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
            /// Index into ExtractionValues, with the same 0 to 2 range that Permissions enforces.
            /// </summary>
            private int mExtractContentPermissionIndex;
            public int ExtractContentPermissionIndex
            {
                get { return mExtractContentPermissionIndex; }
                set
                {
                    mExtractContentPermissionIndex = value;
                    NotifyPropertyChanged(ExtractContentPermissionIndexPropertyName);
                }
            }

            #region is modified utilities

            /// <summary>
            /// Snapshot of the values at load time. Before UpdateInnitalValues runs, these hold
            /// type defaults, so IsModified compares against false, 0 and null.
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
            private PDF.CryptMethod mInitialEncryptionAlgorithm;

            /// <summary>
            /// Records the current values as the unmodified baseline and refreshes CanApplyChanges,
            /// which then reads false until a value changes. Only the first box of each password is
            /// stored, and the permissions are captured through their getters, so the ORed
            /// effective values become the baseline.
            /// </summary>
            internal void UpdateInnitalValues()
            {
                mInitialOpenPassword = OpenPassword1;
                mInitialOwnerPassword = OwnerPassword1;
                mInitialEncryptMetadata = EncryptMetadata;

                mInitialFillInFormFieldsPermission = FillInFormFieldsPermission;
                mInitialAssembleDocumentPermission = AssembleDocumentPermission;

                mInitialCreateAnnotationsPermission = CreateAnnotationsPermission;
                mInitialEditContentPermission = EditContentPermission;

                mInitialPrintPermissionIndex = PrintPermissionIndex;
                mInitialExtractContentPermissionIndex = ExtractContentPermissionIndex;

                mInitialEncryptionAlgorithm = EncryptionAlgorithm;

                NotifyPropertyChanged(CanApplyChangesPropertyName);
            }

            /// <summary>
            /// True if any permission, index, the metadata flag or the algorithm differs from the
            /// snapshot, or if either password's state has changed.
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
                    // With an initial open password, dropping the requirement or changing the
                    // first password counts as a change; with none, merely requiring one does.
                    // Retyping the same password counts as unmodified.
                    if (mInitialOpenPassword != null && mInitialOpenPassword.Length > 0)
                    {
                        if (!IsOpenPasswordRequired)
                            return true;
                        if (mInitialOpenPassword != OpenPassword1)
                            return true;
                    }
                    else
                    {
                        if (IsOpenPasswordRequired)
                            return true;
                    }
                    // The owner password follows the same rules as the open password.
                    if (mInitialOwnerPassword != null && mInitialOwnerPassword.Length > 0)
                    {
                        if (!IsOwnerPasswordRequired)
                            return true;
                        if (mInitialOwnerPassword != OwnerPassword1)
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

            #endregion is modified utilities

            #endregion PropertySetters

            #region ComboBox Values
            
            /// <summary>
            /// Three entries, matching the print indices that Permissions handles: 0 adds no flag,
            /// 1 adds Print, and 2 adds Print and PrintHighQuality.
            /// </summary>
            public BindingList<string> PrintingValues
            {
                get { return printingValues; }
            }
            /// <summary>
            /// Each list is built once per view model instance, from strings localized at
            /// construction.
            /// </summary>
            private BindingList<string> printingValues = new BindingList<string> { OfficeSuite.Localization.LocalizersRegistry.Localize("UserRightsPrintingCombo_None"), OfficeSuite.Localization.LocalizersRegistry.Localize("UserRightsPrintingCombo_Low"), OfficeSuite.Localization.LocalizersRegistry.Localize("UserRightsPrintingCombo_Hight") };

            /// <summary>
            /// Three entries for ExtractContentPermissionIndex: 0 adds no flag, 1 adds
            /// ExtractInSupportOfAccessibility, and 2 adds Extract.
            /// </summary>
            public BindingList<string> ExtractionValues
            {
                get { return extractionValues; }
            }
            private BindingList<string> extractionValues = new BindingList<string> { OfficeSuite.Localization.LocalizersRegistry.Localize("UserRightsExtractionCombo_None"), OfficeSuite.Localization.LocalizersRegistry.Localize("UserRightsExtractionCombo_Extract"), OfficeSuite.Localization.LocalizersRegistry.Localize("UserRightsExtractionCombo_Copy") };

            public BindingList<string> EncryptionValues
            {
                get { return encryptionValues; }
            }
            private BindingList<string> encryptionValues = new BindingList<string> { OfficeSuite.Localization.LocalizersRegistry.Localize("EncryptionAlgorithmCombo_V2"), OfficeSuite.Localization.LocalizersRegistry.Localize("EncryptionAlgorithmCombo_AESV2"), OfficeSuite.Localization.LocalizersRegistry.Localize("EncryptionAlgorithmCombo_AESV3") };

            #endregion
        }

        #endregion class UserRightsViewModel

        /// <summary>
        /// When true, OnOK asks for confirmation if no open password is required. The constructor
        /// sets it to false.
        /// </summary>
        public bool WarnWhenUserPasswordIsEmpty { get; set; }

        /// <summary>
        /// DataContext is set first so that Model is available, and Permissions = All then seeds
        /// every permission value. This runs before InitializeComponent, so only the model is
        /// touched here.
        /// </summary>
        public SecuritySettingsDialog()
        {
            this.DataContext = new UserRightsViewModel();

            Permissions = PermissionFlags.All;

            WarnWhenUserPasswordIsEmpty = false;

            InitializeComponent();
        }

        private void OnCancel(object sender, System.Windows.RoutedEventArgs e)
        {
            // Closes without setting DialogResult, so a WPF ShowDialog call returns false.
            this.Close();
        }

        private void OnOK(object sender, System.Windows.RoutedEventArgs e)
        {
            // the user left the Open Password empty. Is this intentional?
            if (WarnWhenUserPasswordIsEmpty)
            {
                // Only a missing open-password requirement triggers the question. Any answer other
                // than Yes returns here and keeps the dialog open.
                if ((Model.IsOpenPasswordRequired == false))
                {
                    if (MiraLor.GaldeTixResult.Yes != GaldeTix.Show(
                                                                    OfficeSuite.Localization.LocalizersRegistry.Localize("MissingUserPasswordWarning"),
                                                                    OfficeSuite.Localization.LocalizersRegistry.Localize("SecurityWarningTitle"),
                                                                    MiraLor.GaldeTixButton.YesNo))
                    {
                        return;
                    }
                }
            }
            
            // Setting DialogResult is valid only when the window was opened with ShowDialog.
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Copies a PasswordBox's text into the model property of the same name, because
        /// PasswordBox.Password is not a dependency property and cannot be bound. Boxes with any
        /// other name are ignored.
        /// </summary>
        private void OnPasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            PasswordBox box = sender as PasswordBox;
            if (box.Name == "OpenPassword1")
            {
                Model.OpenPassword1 = box.Password;
            }
            else if (box.Name == "OpenPassword2")
            {
                Model.OpenPassword2 = box.Password;
            }
            else if (box.Name == "OwnerPassword1")
            {
                Model.OwnerPassword1 = box.Password;
            }
            else if (box.Name == "OwnerPassword2")
            {
                Model.OwnerPassword2 = box.Password;
            }
        }

        /// <summary>
        /// Valid only while DataContext is still the view model set in the constructor; otherwise
        /// it returns null.
        /// </summary>
        private UserRightsViewModel Model
        {
            get { return DataContext as UserRightsViewModel; }
        }

        /// <summary>
        /// Returns the first open password only when one is required, and otherwise an empty
        /// string, even if the boxes hold text.
        /// </summary>
        public string UserPassword
        {
            get
            {
                if (Model.IsOpenPasswordRequired)
                    return Model.OpenPassword1;
                return string.Empty;
            }

            set
            {
                // A null or empty value is ignored, so this setter can turn the requirement on but
                // never off. The password is written to both boxes, which needs
                // InitializeComponent to have run; the model's fields are filled by
                // OnPasswordChanged, not here.
                if (string.IsNullOrEmpty(value) == false)
                {
                    Model.IsOpenPasswordRequired = true;
                    OpenPassword1.Password = value;
                    OpenPassword2.Password = value;
                }
            }
        }

        public string OwnerPassword
        {
            get
            {
                if (Model.IsOwnerPasswordRequired)
                    return Model.OwnerPassword1;
                return string.Empty;
            }

            set
            {
                // Follows the same rules as UserPassword, using the owner password boxes.
                if (string.IsNullOrEmpty(value) == false)
                {
                    Model.IsOwnerPasswordRequired = true;
                    OwnerPassword1.Password = value;
                    OwnerPassword2.Password = value;
                }
            }
        }

        /// <summary>
        /// Packs the model into flags: each checkbox maps to one bit, and each index maps to zero,
        /// one or two bits.
        /// </summary>
        public PermissionFlags Permissions
        {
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

                // Example: index 2 adds Extract only, not ExtractInSupportOfAccessibility.
                switch (Model.ExtractContentPermissionIndex)
                {
                    case 0:
                        break;
                    case 1:
                        permissions |= PermissionFlags.ExtractInSupportOfAccessibility;
                        break;
                    case 2:
                        permissions |= PermissionFlags.Extract;
                        break;
                    default:
                        throw new IndexOutOfRangeException();
                }

                switch (Model.PrintPermissionIndex)
                {
                    case 0:
                        break;
                    case 1:
                        permissions |= PermissionFlags.Print;
                        break;
                    case 2:
                        // High-quality printing always sets Print as well.
                        permissions |= PermissionFlags.PrintHighQuality | PermissionFlags.Print;
                        break;
                    default:
                        throw new IndexOutOfRangeException();
                }

                return permissions;
            }

            // Unpacks flags into the model with the same implications as the getters:
            // GeneralModify also sets assembly, and CreateAnnotations also sets form filling.
            set
            {
                Model.CreateAnnotationsPermission = (value & PermissionFlags.CreateAnnotations) != 0;
                Model.EditContentPermission = (value & PermissionFlags.GeneralModify) != 0;
                Model.AssembleDocumentPermission = (value & (PermissionFlags.AssembleDocument | PermissionFlags.GeneralModify)) > 0;
                Model.FillInFormFieldsPermission = (value & (PermissionFlags.FillInFormFields | PermissionFlags.CreateAnnotations)) > 0;

                // Example: PrintHighQuality without Print gives index 2, which the getter reads
                // back as Print | PrintHighQuality.
                if ((value & (PermissionFlags.Print | PermissionFlags.PrintHighQuality)) > 0)
                {
                    if ((value & (PermissionFlags.PrintHighQuality)) > 0)
                    {
                        Model.PrintPermissionIndex = 2;
                    }
                    else
                    {
                        Model.PrintPermissionIndex = 1;
                    }
                }
                else
                {
                    Model.PrintPermissionIndex = 0;
                }

                // Extract takes precedence over ExtractInSupportOfAccessibility when both bits are
                // set.
                if (((value & (PermissionFlags.Extract)) > 0))
                {
                    Model.ExtractContentPermissionIndex = 2;
                }
                else if ((value & (PermissionFlags.ExtractInSupportOfAccessibility)) > 0)
                {
                    Model.ExtractContentPermissionIndex = 1;
                }
                else
                {
                    Model.ExtractContentPermissionIndex = 0;
                }
            }
        }

        /// <summary>
        /// EncryptMetadata and EncryptionAlgorithm pass straight through to the model, so setting
        /// them before load makes them part of the baseline.
        /// </summary>
        public bool EncryptMetadata
        {
            get
            {
                return Model.EncryptMetadata;
            }
            set
            {
                Model.EncryptMetadata = value;
            }
        }

        public PDF.CryptMethod EncryptionAlgorithm
        {
            get
            {
                return Model.EncryptionAlgorithm;
            }

            set
            {
                Model.EncryptionAlgorithm = value;
            }
        }

        /// <summary>
        /// Snapshots the values callers set after construction, so they count as unmodified.
        /// Properties set after this point count as changes.
        /// </summary>
        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            Model.UpdateInnitalValues();
        }
    }
}
