/*
 * Base for commands that apply a color through the HTML editor. Execute turns its parameter into a
 * WPF Color and hands it to the subclass's SetColor. Subclasses also supply GetColor and may raise
 * ColorChanged through OnColorChanged.
 */
using System.Drawing;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;

namespace OfficeSuite.Mail.Cef.Commands;

public abstract class ChangeColorCommandBase : CommandBase
{
	#region Abstract Methods

	protected abstract void SetColor(Color color);

	protected abstract Color GetColor();

	#endregion

	#region C-tors

	protected ChangeColorCommandBase(HtmlEditor editor) : base(editor)
	{
	}

	#endregion

	#region Overrides

	public override bool CanExecute(object? parameter)
	{
		return true;
	}

	/// <summary>
	/// Accepts a Color, or a color string such as "Red" that WPF's ColorConverter parses. Any other
	/// parameter, including null, does nothing.
	/// </summary>
	public override void Execute(object? parameter)
	{
		Color? divColor = null;

		if (parameter is Color color)
		{
			divColor = color;
		}
		else if (parameter is string stringColor)
		{
			divColor = (Color)ColorConverter.ConvertFromString(stringColor);
		}

		if (divColor != null)
		{
			SetColor((Color)divColor);
		}
	}

	#endregion

	#region Protected Methods

	protected override void OnUpdateCommandsState()
	{
	}

	#endregion

	#region Events

	public event EventHandler<Color>? ColorChanged;

	protected virtual void OnColorChanged(Color color)
	{
		ColorChanged?.Invoke(this, color);
	}

	#endregion
}
