/*
 * Positions a thin line, one unit thick, across the viewport to mark a table border while it is
 * being dragged. When Horizontal is true, the line spans the viewport width at the border's Y plus
 * VerticalChange, and the scroll offset supplies X. Otherwise it spans the viewport height at the
 * border's X plus HorizontalChange, and the scroll offset supplies Y. MinPoint and MaxPoint bound
 * the drag. CommitCommand passes this instance to the commit action.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace OfficeSuite.Wpf.Controls.Rulers;

public class TableResizeViewModel : MiraLor.ViewModelBase
{
	private Size _viewPortSize;
	private Point _selectedBorderPosition;
	private double _horizontalChange;
	private double _verticalChange;
	private double _minMove;
	private double _maxMove;
	private bool _horizontal;
	private bool _visible;
	private double _topOffset;
	private double _bottomOffset;
	private object _tag;
	/// <summary>
	/// The line's thickness across its length. It becomes Height for a horizontal line and Width
	/// for a vertical one.
	/// </summary>
	private readonly int _width = 1;
	private Point _scrollOffset = new Point(0, 0);

	public TableResizeViewModel(Action<TableResizeViewModel> commitAction)
	{
		_commitAction = commitAction;
	}

	public Size ViewPortSize
	{
		set
		{
			_viewPortSize = value;
			NotifyPropertyChanged(nameof(Width));
			NotifyPropertyChanged(nameof(Height));
		}
	}

	public Point ScrollOffset
	{
		set
		{
			_scrollOffset = value;
			NotifyPropertyChanged(nameof(Left));
			NotifyPropertyChanged(nameof(Top));
		}
	}

	public Point SelectedBorderPosition
	{
		set
		{
			_selectedBorderPosition = value;
			// Resetting the deltas makes the line start exactly on the newly selected border.
			HorizontalChange = 0;
			VerticalChange = 0;
			NotifyPropertyChanged(nameof(Left));
			NotifyPropertyChanged(nameof(Top));
		}
	}

	public bool Horizontal
	{
		get
		{
			return _horizontal;
		}
		set
		{
			// Orientation decides which viewport dimension and which offsets apply, so all four
			// layout values are notified.
			_horizontal = value;
			NotifyPropertyChanged(nameof(Width));
			NotifyPropertyChanged(nameof(Height));
			NotifyPropertyChanged(nameof(Left));
			NotifyPropertyChanged(nameof(Top));
		}
	}

	public double MinMove
	{
		set
		{
			_minMove = value;
			NotifyPropertyChanged(nameof(MinPoint));
		}
	}

	public double MaxMove
	{
		set
		{
			_maxMove = value;
			NotifyPropertyChanged(nameof(MaxPoint));
		}
	}

	public bool Visible
	{
		get
		{
			return _visible;
		}
		set
		{
			_visible = value;
			NotifyPropertyChanged(nameof(Visible));
			NotifyPropertyChanged(nameof(TableBorderVisibility));
		}
	}

	public double Left
	{
		get
		{
			// For example, a vertical line with border X 200 and HorizontalChange 15 gives Left
			// 215. A horizontal line uses the scroll X instead.
			return Horizontal ? _scrollOffset.X : _selectedBorderPosition.X + HorizontalChange;
		}
	}

	public double Top
	{
		get
		{
			return Horizontal ? _selectedBorderPosition.Y + VerticalChange : _scrollOffset.Y;
		}
	}

	public double Width
	{
		get
		{
			return Horizontal ? _viewPortSize.Width : (double)_width;
		}
	}

	public double Height
	{
		get
		{
			return Horizontal ? _width : (double)_viewPortSize.Height;
		}
	}

	public Visibility TableBorderVisibility
	{
		get
		{
			return Visible ? Visibility.Visible : Visibility.Collapsed;
		}
	}

	public Point MinPoint
	{
		get
		{
			// A minMove of -1 means there is no lower limit (double.MinValue). Otherwise the value
			// is negated, so a vertical line with minMove 40 gives MinPoint (-40, 0).
			return Horizontal ? new Point(0, _minMove == -1 ? double.MinValue : -_minMove) 
				: new Point(_minMove == -1 ? double.MinValue : -_minMove, 0);
		}
	}

	public Point MaxPoint
	{
		get
		{
			// A maxMove of -1 means there is no upper limit. For example, a vertical line with
			// maxMove 60 gives (60, Height).
			return Horizontal ? new Point(Width, _maxMove == -1 ? double.MaxValue : _maxMove)
				: new Point(_maxMove == -1 ? double.MaxValue : _maxMove, Height);
		}
	}

	public double HorizontalChange
	{
		get
		{
			return _horizontalChange;
		}
		set
		{
			_horizontalChange = value;
			// Only a change along the line's moving axis shifts it, so only then is Left raised.
			if (!Horizontal)
			{
				NotifyPropertyChanged(nameof(Left));
			}
		}
	}

	public double VerticalChange
	{
		get
		{
			return _verticalChange;
		}
		set
		{
			_verticalChange = value;
			if (Horizontal)
			{
				NotifyPropertyChanged(nameof(Top));
			}
		}
	}

	public ICommand CommitCommand
	{
		get
		{
			// Created lazily on first read and then reused. The command's parameter is ignored.
			return _commitCommand ?? (_commitCommand = new MiraLor.DelegateCommand(CommitTableNewBorder));
		}
	}

	public double TopOffset
	{
		get
		{
			return _topOffset;
		}
		set
		{
			if (value != _topOffset)
			{
				_topOffset = value;
				NotifyPropertyChanged(nameof(TopOffset));
			}
		}
	}

	public double BottomOffset
	{
		get
		{
			return _bottomOffset;
		}
		set
		{
			if (_bottomOffset != value)
			{
				_bottomOffset = value;
				NotifyPropertyChanged(nameof(BottomOffset));
			}
		}
	}

	public object Tag
	{
		get
		{
			return _tag;
		}
		set
		{
			// Changes to Tag raise no notification.
			_tag = value;
		}
	}

	private void CommitTableNewBorder(object tableResizeView)
	{
		// With a null commit action, committing is a no-op.
		if (_commitAction != null)
		{
			_commitAction(this);
		}
	}

	private ICommand _commitCommand;
	private readonly System.Action<TableResizeViewModel> _commitAction;
}
