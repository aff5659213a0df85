using Prism.Mvvm;

namespace MiraLor.AppMode
{
    /// <summary>
    /// Whether documents open for viewing only. A free user views documents while view mode is on, unless
    /// the document was made in this session; where sign-in to edit is on, signing in lifts it. A read-only
    /// document always restricts editing. With the improved sign-in to edit, editing commands stay enabled
    /// and their gate asks the user to sign in.
    /// </summary>
    public class ViewModeViewModel : BindableBase
    {
        private bool isUserViewMode;
        private bool isEditingRestricted;
        private bool isEditingEnabled = true;

        public bool IsViewMode => IsUserViewMode || IsEditingRestricted;

        public bool IsUserViewMode
        {
            get => isUserViewMode;
            private set => SetProperty(ref isUserViewMode, value);
        }

        public bool IsEditingRestricted
        {
            get => isEditingRestricted;
            private set => SetProperty(ref isEditingRestricted, value);
        }

        public bool IsEditingEnabled
        {
            get => isEditingEnabled;
            private set => SetProperty(ref isEditingEnabled, value);
        }

        public void Update(bool isViewModeEnabled, bool signInToEdit, bool isSignInToEditImprovementsEnabled, bool isFree, bool isUserLogged, bool isDocumentCreatedInThisSession, bool isDocumentReadOnly)
        {
            IsUserViewMode = isViewModeEnabled && isFree && !isDocumentCreatedInThisSession && !(signInToEdit && isUserLogged);
            IsEditingRestricted = isDocumentReadOnly;
            IsEditingEnabled = !IsEditingRestricted && (!IsUserViewMode || (signInToEdit && isSignInToEditImprovementsEnabled));
            RaisePropertyChanged(nameof(IsViewMode));
        }
    }
}
