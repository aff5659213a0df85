using System.Threading.Tasks;

namespace MiraLor.Controls.RecoveryFiles
{
	/// <summary>
	/// A placeholder for a new file that was not saved yet.
	/// </summary>
	public class NewRecoveryFileItem : RecoveryFileItem
	{
		/// <param name="lastAccessDate">
		/// Should be the same as the <see cref="BaseFileSesionRecoveryItem.FFormatedLastAccessDate"/>.
		/// </param>
		public NewRecoveryFileItem(string name, string lastAccessDate) : base(name, string.Empty, lastAccessDate) { }

		/// <summary>
		/// Does nothing when the main window is not an MSWindow.
		/// </summary>
		public async override Task RecoverFile()
		{
			if (EldaNix.Current.MainWindow is MSWindow msw)
			{
				// ConfigureAwait(true) resumes on the captured UI context, so any code after the
				// await can touch WPF objects.
				await msw.RecoverNewFile(this.Name).ConfigureAwait(true);
			}
		}
	}
}
