/*
 * Base view model for banderols that expose a title, a severity level and a busy flag; each setter
 * goes through the inherited SetProperty, and only derived classes can assign them.
 */
using MiraLor.Banderols.Severity;
using MiraLor.Banderols.UI;

namespace MiraLor.Banderols.UI
{
	public abstract class SeverityBanderolViewModel : BanderolViewModel
	{
		private bool isBusy;
		private string banderolTitle;
		private BanderolSeverity severity;

		public string BanderolTitle
		{
			get => banderolTitle;
			protected set => SetProperty(ref banderolTitle, value);
		}

		public BanderolSeverity Severity
		{
			get => severity;
			protected set => SetProperty(ref severity, value);
		}

		public bool IsBusy
		{
			get => isBusy;
			protected set => SetProperty(ref isBusy, value);
		}
	}
}
