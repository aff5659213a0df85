/*
 * View model for the dialog that offers to open the PDF module. Each opening increments a display
 * counter and stores today's UTC date in shared settings. The open command closes the dialog
 * before launching the module through the protocol launcher.
 */
#nullable enable

using System.Collections.Generic;
using System.Windows.Input;

using QuareFen.Framework.Wpf.DialogService;

using MiraLor.Utils.UriProtocols;
using MiraLor.Settings;

using OfficeSuite.Settings;

using Prism.Commands;


namespace MiraLor.Controls.Dialogs.GalleTraPromotion
{
	internal class GalleTraPromotionDialogViewModel : DialogAware
	{
		private readonly ISharedSettingsRepository settings;

		public GalleTraPromotionDialogViewModel(ISharedSettingsRepository settings)
		{
			this.settings = settings;

			Features = new List<string>
			{
				"TryGalleTraReaderDialogFeature1",
				"TryGalleTraReaderDialogFeature2",
				"TryGalleTraReaderDialogFeature3",
				"TryGalleTraReaderDialogFeature4",
			};

			OpenGalleTraCommand = new DelegateCommand(OpenPDF);
		}

		public override void OnDialogOpened(IDialogParameters parameters)
		{
			// An atomic read-write is used because the counter is increased from its stored value;
			// only the date part is kept, so openings on the same day store the same date.
			settings.ReadWriteAtomic((IGalleTraPromotionDialogSettings settings) =>
			{
				settings.DisplayCount++;
				settings.LastDisplayed = System.DateTime.UtcNow.Date;
			});
		}

		public IEnumerable<string> Features { get; }

		public ICommand OpenGalleTraCommand { get; }

		private void OpenPDF()
		{
			RaiseRequestClose(null);
			new ProtocolLauncher().Launch(QuareFen.Modules.Modules.PdfExtra);
		}
	}
}
