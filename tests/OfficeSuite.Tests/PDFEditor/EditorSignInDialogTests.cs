using MiraLor.Controls.Dialogs.Login.SelectLogin;
using MiraLor.DialogServices.Parameters;
using MiraLor.Utils.Analytics;
using PDFEditorApp.Dialogs.LogIn;
using QuareFen.Logging;
using Xunit;
using AccountService = MiraLor.BrivoVia.BrivoVia;

namespace OfficeSuite.Tests.PDFEditor
{
    // The editor's sign-in dialog, as the payment-success step opens it after a purchase (a mandatory sign-in) and
    // as the editor's other callers open it: its own sign-in step, and whether its close button may close it.
    [Collection("account service")]
    public class EditorSignInDialogTests
    {
        private static PdfExtraLogInDialogViewModel Open(bool isLoginMandatory)
        {
            // Only what opening the sign-in step reaches is given.
            var dialog = new PdfExtraLogInDialogViewModel(new NullLogger(), null, null, new MSGA4AnalyticsImpl(null, null, false), null,
                AccountService.Instance, null, null, null, null, null, null, null, null, null, null);
            dialog.OnDialogOpened(new LoginDialogParameters("Mandatory Login After Purchase", "SelectLogin",
                "Sign in", "After your purchase", "label", isLoginMandatory));
            return dialog;
        }

        [Fact]
        public void AMandatorySignInCannotBeClosedOnItsSignInStepAnOptionalOneCan()
        {
            var mandatory = Open(true);

            Assert.IsType<SelectLoginViewModelUpdate2023>(mandatory.CurrentStep);
            Assert.False(mandatory.IsCloseEnabled);
            Assert.False(mandatory.IsCloseAllowed);

            var optional = Open(false);

            Assert.IsType<SelectLoginViewModelUpdate2023>(optional.CurrentStep);
            Assert.True(optional.IsCloseEnabled);
            Assert.True(optional.IsCloseAllowed);
        }
    }
}
