/*
 * Code-behind for a notes panel that exposes a command and the notes text as dependency
 * properties. Each new NotesText value is pushed into NotesTextBox, and a left-button release on
 * the placeholder runs the command with a null parameter.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Input;
using OfficeSuite.Contacts.Wpf.Controls;

namespace OfficeSuite.Contacts.Wpf.Views.MainLayout.Partial;

public partial class NotesMainLayoutView
{
	public static readonly DependencyProperty OpenWindowCommandProperty = DependencyProperty.Register(nameof(OpenWindowCommand), typeof(ICommand), typeof(NotesMainLayoutView));

	public static readonly DependencyProperty NotesTextProperty = DependencyProperty.Register(nameof(NotesText), typeof(string), typeof(NotesMainLayoutView), new PropertyMetadata(OnNotesTextChanged));

	public ICommand OpenWindowCommand
	{
		get => (ICommand)GetValue(OpenWindowCommandProperty);
		set => SetValue(OpenWindowCommandProperty, value);
	}

	public string NotesText
	{
		get => (string)GetValue(NotesTextProperty);
		set => SetValue(NotesTextProperty, value);
	}

	public NotesMainLayoutView()
	{
		InitializeComponent();
	}

	/// <summary>
	/// The callback is static, so the owning view is recovered by casting the sender, which is
	/// always this type.
	/// </summary>
	private static void OnNotesTextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
	{
		((NotesMainLayoutView)dependencyObject).NotesTextBox.Text = (string)args.NewValue;
	}

	/// <summary>
	/// OpenWindowCommand must be set before this handler runs, and CanExecute is not checked before
	/// Execute.
	/// </summary>
	private void NotesPlaceholderOnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
	{
		OpenWindowCommand.Execute(null);
	}
}
