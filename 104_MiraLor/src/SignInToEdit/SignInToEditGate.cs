using MiraLor.AppMode;

namespace MiraLor.SignInToEdit
{
    /// <summary>
    /// The sign-in-to-edit gate that code outside the commands asks (BeginEditGate): the application mode
    /// and the interaction service that the edit commands' factory was made with. Until a factory hands
    /// them on, the host has no gating, as with PassThroughEditCommandFactory.
    /// </summary>
    public static class SignInToEditGate
    {
        private static IApplicationMode applicationMode;
        private static ISignInToEditInteractionService interactionService;

        public static bool IsEditingRestricted => applicationMode?.ViewMode.IsEditingRestricted ?? false;

        public static bool IsEditingEnabled => applicationMode?.ViewMode.IsEditingEnabled ?? true;

        public static bool TryPassEditGate() => interactionService?.OnEditCommand() ?? true;

        public static bool TryPassTextEditGate() => interactionService?.OnTextEditAttempt() ?? true;

        internal static void Use(IApplicationMode mode, ISignInToEditInteractionService service)
        {
            applicationMode = mode;
            interactionService = service;
        }
    }
}
