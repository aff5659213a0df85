/*
 * User control that exposes a LoadingMessage string as a dependency property, so a parent can set
 * or bind it.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Wizard.Views.Pages.Internal
{
	public partial class LoadingView : UserControl
    {

        public LoadingView()
        {
            InitializeComponent();
        }	

		/// <summary>
		/// No metadata is given, so the message defaults to null until it is bound or set.
		/// </summary>
		public static readonly DependencyProperty LoadingMessageProperty = DependencyProperty.Register(
            nameof(LoadingMessage), typeof(string), typeof(LoadingView));
		public string LoadingMessage
		{
			get { return (string) GetValue(LoadingMessageProperty); }
			set { SetValue(LoadingMessageProperty, value); }
		}
	}
}
