/*
 * User control exposing two command properties whose handlers raise UpClick or DownClick, with the
 * control as sender, when subscribers exist.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor
{
	public partial class UpDownButtons : UserControl
	{
		public event EventHandler UpClick;
		public event EventHandler DownClick;

		public UpDownButtons()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Each read of the property builds a new command object, and the command argument is
		/// ignored.
		/// </summary>
		public ICommand UpButton => new DelegateCommand((arg) => UpButton_Click());

		public ICommand DownButton => new DelegateCommand((arg) => DownButton_Click());

		private void UpButton_Click()
		{
			if (UpClick != null)
			{
				UpClick?.Invoke(this, new EventArgs());
			}
		}

		private void DownButton_Click()
		{
			if (DownClick != null)
			{
				DownClick?.Invoke(this, new EventArgs());
			}
		}
	}
}
