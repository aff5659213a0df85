using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Parameters
{
    /// <summary>
    /// Carries what opened the login dialog, its header and description, the step it starts on,
    /// and whether the login may be skipped.
    /// </summary>
    public class LoginDialogParameters : IDialogParameters
    {
        public string ClickedBy { get; }

        public string FirstStep { get; }

        public string Header { get; }

        public string Description { get; }

        public string Label { get; }

        public bool IsLoginMandatory { get; }

        public bool AddShowNotLoggedPopup { get; }

        public LoginDialogParameters(string clickedBy, string header = null, string description = null, bool addShowNotLoggedPopup = false)
        {
            ClickedBy = clickedBy;
            FirstStep = "SelectLogin";
            Header = header;
            Description = description;
            AddShowNotLoggedPopup = addShowNotLoggedPopup;
        }

        public LoginDialogParameters(string clickedBy, string firstStep, string header, string description, string label = null, bool isLoginMandatory = false)
            : this(clickedBy, header, description)
        {
            FirstStep = firstStep;
            Label = label;
            IsLoginMandatory = isLoginMandatory;
        }
    }
}
