/*
 * A TableResizeViewModel whose parameterless constructor passes a null commit action, so
 * committing does nothing.
 */
using System;

namespace OfficeSuite.Wpf.Controls.Rulers;

public class RulerResizeViewModel : TableResizeViewModel
{
	public RulerResizeViewModel() : this(null)
	{
	}

	public RulerResizeViewModel(Action<TableResizeViewModel> commitAction) : base(commitAction)
	{
	}
}
