/*
 * Turns the view-mode JSON model into the app's view-mode configuration by copying its fields.
 */
namespace OfficeSuite.TagManager.ViewMode
{
    public class JsonToViewModeConfigConverter
    {
        public ViewModeConfiguration Convert(ViewModeJsonConfig config) =>
            new ViewModeConfiguration
            {
                AbTestGroup = config.AbTestGroup,
                IsViewModeEnabled = config.EnableViewMode,
                SignInToEdit = config.SignInToEdit,
                ShowOnboarding = config.ShowOnboarding
            };
    }
}
