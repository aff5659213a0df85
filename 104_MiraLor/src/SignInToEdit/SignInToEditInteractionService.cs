using MiraLor.AppMode;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices.Results;
using MiraLor.ViewModels;

namespace MiraLor.SignInToEdit
{
    /// <summary>
    /// The sign-in-to-edit gate's answers. Outside the user's view mode every edit passes. In it (a free user whose
    /// editing the sign-in-to-edit settings leave enabled) an edit is held back and the sign-in-to-edit dialog is
    /// shown instead; choosing to sign in there opens the login dialog.
    /// </summary>
    public class SignInToEditInteractionService : ISignInToEditInteractionService
    {
        private readonly IApplicationMode applicationMode;
        private readonly IDocumentDialogService documentDialogService;
        private readonly IDialogsService dialogsService;

        public SignInToEditInteractionService(IApplicationMode applicationMode, IDocumentDialogService documentDialogService, IDialogsService dialogsService)
        {
            this.applicationMode = applicationMode;
            this.documentDialogService = documentDialogService;
            this.dialogsService = dialogsService;
        }

        public bool OnEditCommand() => PassOrAskToSignIn();

        public bool OnTextEditAttempt() => PassOrAskToSignIn();

        private bool PassOrAskToSignIn()
        {
            if (!applicationMode.ViewMode.IsUserViewMode)
            {
                return true;
            }

            documentDialogService.ShowSignInToEditDialog(result =>
            {
                if (result is SignInToEditDialogResult { GoToSignIn: true })
                {
                    dialogsService.ShowLoginDialog(new LoginDialogParameters("SignInToEditDialog"));
                }
            });
            return false;
        }
    }
}
