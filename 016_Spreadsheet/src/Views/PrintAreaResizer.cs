/*
 * Control that draws a rectangle while the user drags an edge or corner of the print area, then
 * asks the library to resize it. setup must run first: it copies the rectangle and cell range from
 * the request, decides which edges move, captures the mouse and prepares the view for scrolling.
 * Each mouse move snaps the pointer to the grid, moves the chosen edges and updates the target
 * range. Releasing the button ends capture and, if the range changed, passes the old and new
 * ranges to ResizePrintArea; losing capture hides the control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Linq;
using ExcelLibInterop;
using Spreadsheet.ViewModels;
using Spreadsheet.EventSources;

namespace Spreadsheet.Views;

public class PrintAreaResizer : Control
{
	/// <summary>
	/// Outline width; the pen itself is built from BorderBrush only when setup runs.
	/// </summary>
	double penSize = 3;
	internal ExcelView ExcelView { get; set; }
	private Rect rect;
	private Pen pen; 
	private bool snapCol, snapRow;
	private bool leftPart, topPart;
	private CellAddress curCell = new CellAddress(0, 0);
	private CellAddress startCell;
	private ExcelRangeData from;
	private ExcelRangeData to;

	internal void setup(RequestResizePrintAreaArg args)
	{
		var kind = args.HitKind;
		this.rect = new Rect(args.MinPoint.X, args.MinPoint.Y, args.MaxPoint.X - args.MinPoint.X, args.MaxPoint.Y - args.MinPoint.Y);
		this.pen = new Pen(this.BorderBrush, penSize);
		// Columns move for the left edge and for all four corners; rows move for the top edge and
		// all four corners.
		snapCol = (kind == HitTestKind.XMin || kind == HitTestKind.XMinYMin || kind == HitTestKind.XMinYMax
			|| kind == HitTestKind.XMaxYMin || kind == HitTestKind.XMaxYMax);
		snapRow = (kind == HitTestKind.YMin || kind == HitTestKind.XMinYMin || kind == HitTestKind.XMaxYMax
			|| kind == HitTestKind.XMaxYMin || kind == HitTestKind.XMinYMax);
		this.curCell = new CellAddress(0, 0);
		// A left-edge hit counts as the left part only if the press lies left of the midpoint,
		// e.g. min 100, max 300 gives 200, so a start at 150 qualifies; the two left corners
		// always qualify.
		leftPart = (kind == HitTestKind.XMin && args.StartPoint.X < (args.MinPoint.X + args.MaxPoint.X) / 2)
			|| kind == HitTestKind.XMinYMin || kind == HitTestKind.XMinYMax;
		topPart = (kind == HitTestKind.YMin && args.StartPoint.Y < (args.MinPoint.Y + args.MaxPoint.Y) / 2)
			|| kind == HitTestKind.XMinYMin || kind == HitTestKind.XMaxYMin;
		this.startCell = args.startCell;
		// from keeps the starting range and to starts equal to it, so an unchanged drag sends no
		// resize.
		this.from = new ExcelRangeData();
		this.from.StartCol = args.minCell.Col;
		this.from.StartRow = args.minCell.Row;
		this.from.EndCol = args.maxCell.Col;
		this.from.EndRow = args.maxCell.Row;
		this.to = new ExcelRangeData();
		this.to.StartCol = args.minCell.Col;
		this.to.StartRow = args.minCell.Row;
		this.to.EndCol = args.maxCell.Col;
		this.to.EndRow = args.maxCell.Row;
		Mouse.Capture(this);
		this.ExcelView.PrepareForScrolling(args.startMousePoint);
	}


	static PrintAreaResizer()
	{
		DefaultStyleKeyProperty.OverrideMetadata(typeof(PrintAreaResizer), new FrameworkPropertyMetadata(typeof(PrintAreaResizer)));
	}

	protected override void OnRender(DrawingContext drawingContext)
	{
		base.OnRender(drawingContext);
		// pen stays null until setup runs, so nothing is drawn before a drag begins.
		if (this.pen != null)
		{
			drawingContext.DrawRectangle(null, this.pen, this.rect);
		}
	}

	protected override void OnMouseMove(MouseEventArgs e)
	{
		var mousePoint = e.GetPosition(this);
		ExcelLibInterop.Point pt;
		pt.X = (int)mousePoint.X;
		pt.Y = (int)mousePoint.Y;
		var hitCell = new CellAddress();
		// pt is moved onto the grid by reference and hitCell receives the cell found; the
		// rectangle changes only when snapping succeeds.
		if (ExcelLib.baseView.snapToGrid(ref pt, hitCell, snapCol, snapRow))
		{
			if (snapCol)
			{
				double newWidth;
				if (leftPart)
				{
					newWidth = this.rect.Right - pt.X;
					// Only a positive width is accepted, so the moving edge can never reach or
					// cross the opposite one.
					if (newWidth > 0)
					{
						this.rect.X = pt.X; 
						this.rect.Width = newWidth;
						// The left edge lands on the line after hitCell, so the new first column
						// is hitCell.Col + 1, while the right edge uses hitCell.Col itself.
						to.StartCol = curCell.Col = hitCell.Col + 1;
					}
				} else
				{
					newWidth = pt.X - this.rect.Left;
					if (newWidth > 0)
					{
						this.rect.Width = newWidth;
						to.EndCol = curCell.Col = hitCell.Col;
					}
				}
			}
			if (snapRow)
			{
				double newHeight;
				if (topPart)
				{
					newHeight = this.rect.Bottom - pt.Y;
					if (newHeight > 0)
					{
						this.rect.Y = pt.Y; 
						this.rect.Height = newHeight;
						to.StartRow = curCell.Row = hitCell.Row + 1;
					}
				} else
				{
					newHeight = pt.Y - this.rect.Top;
					if (newHeight > 0)
					{
						this.rect.Height = newHeight;
						to.EndRow = curCell.Row = hitCell.Row;
					}
				}
			}
			this.InvalidateVisual();
		}
		base.OnMouseMove(e);

		//*** important for mouse scrolling, don't comment out
		if (Mouse.Captured == this)
		{
			this.ExcelView.TimeScroller_MouseMove(this.ExcelView, e);
		}
	}

	protected override void OnLostMouseCapture(MouseEventArgs e)
	{
		base.OnLostMouseCapture(e);
		this.Visibility = Visibility.Hidden;
	}

	protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
	{
		Mouse.Capture(null);
		// A resize is requested only when at least one of the four bounds differs from the
		// starting range.
		if (from.StartCol != to.StartCol || from.StartRow != to.StartRow || from.EndCol != to.EndCol || from.EndRow != to.EndRow)
		{
			ExcelLib.ResizePrintArea(from, to);
		}
		base.OnMouseLeftButtonUp(e);
	}
}
