/*
 * One row of the shortcuts list, a label and its key text, raising change notifications only when
 * a value actually changes.
 */
using Prism.Mvvm;
namespace OfficeSuite.Organizer.App.ViewModels.FileMenu;

public class ShortcutViewModel : BindableBase
{
	private string name;
	private string shortcut;

	public string Name
	{
		get => name;
		set
		{
			if (name != value)
			{
				name = value;
				RaisePropertyChanged();
			}
		}
	}

	public string Shortcut
	{
		get => shortcut;
		set
		{
			if (shortcut != value)
			{
				shortcut = value;
				RaisePropertyChanged();
			}
		}
	}
}
