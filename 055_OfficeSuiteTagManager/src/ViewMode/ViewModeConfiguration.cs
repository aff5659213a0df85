/*
 * Holds four settable view-mode toggles. Default is expression-bodied, so every read returns a
 * fresh instance with all four set to false, and mutating one does not change later reads.
 */
namespace OfficeSuite.TagManager.ViewMode
{
	/// <summary>
	/// View Mode configuration class
	/// </summary>
	public class ViewModeConfiguration : IViewModeConfiguration
	{
		/// <summary>
		/// The isViewModelEnabled argument feeds IsViewModeEnabled, and the improvements flag is
		/// false when it is omitted.
		/// </summary>
		public ViewModeConfiguration(bool isViewModelEnabled, bool signInToEdit, bool isSignInToEditDialogEnabled, bool isSignInToEditImprovementsEnabled = false)
		{
			this.IsViewModeEnabled = isViewModelEnabled;
			this.SignInToEdit = signInToEdit;
			this.IsSignInToEditDialogEnabled = isSignInToEditDialogEnabled;
			this.IsSignInToEditImprovementsEnabled = isSignInToEditImprovementsEnabled;
		}

		/// <summary>
		/// Default Instance
		/// </summary>
		public static ViewModeConfiguration Default => new ViewModeConfiguration(false, false, false, false);

		public bool IsViewModeEnabled { get; set; }

		public bool SignInToEdit { get; set; }

		public bool IsSignInToEditDialogEnabled { get; set; }

		public bool IsSignInToEditImprovementsEnabled { get; set; }
	}
}
