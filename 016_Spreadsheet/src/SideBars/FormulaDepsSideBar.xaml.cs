/*
 * Shows a formula dependency graph on the canvas c and keeps the address box ed and the status
 * line in step with the spreadsheet selection. Toolbar handlers pass the address in ed to
 * FormulaGraph to draw precedents, dependents, a chain or a cycle, to clear the drawing, or to
 * reload the graph. Clicking a node selects its cell. Pressing on a node and moving past the
 * system drag distance drags it. The preview mouse handlers share the _isDown, _isDragging and
 * _original* fields: press, then move, then release.
 */
using ExcelLibInterop;
using MiraLor;
using Spreadsheet.EventSources;
using Spreadsheet.Utils;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Spreadsheet.SideBars
{
    public partial class FormulaDepsSideBar : UserControl
    {
        /// <summary>
        /// Index into GetZooms(); 4 selects 1.0, the unscaled entry, and the zoom buttons keep it
        /// within 0 to 7.
        /// </summary>
        private int zoomIndex = 4;
        private List<double> zooms;
        private FormulaGraph graph;

        /// <summary>
        /// _isDown is set by a left press on a GraphNode and cleared on release; _isDragging turns
        /// on only after the pointer passes the drag threshold.
        /// </summary>
        private bool _isDown;
        private Point _startPoint;

        /// <summary>
        /// The pressed node and its canvas position when the drag began, used to put it back when
        /// DragFinished is called with cancelled set.
        /// </summary>
        private GraphNode _originalElement = null;
        private bool _isDragging;
        private double _originalLeft;
        private double _originalTop;

        public FormulaDepsSideBar()
        {
            InitializeComponent();
            graph = new FormulaGraph();

            // Preview events tunnel, so the canvas sees a press on a node before the node does and
            // can track drags for every node.
            c.PreviewMouseLeftButtonDown += C_PreviewMouseDown;
            c.PreviewMouseMove += C_PreviewMouseMove;
            c.PreviewMouseLeftButtonUp += C_PreviewMouseLeftButtonUp;
            c.MouseLeftButtonDown += C_MouseLeftButtonDown;

            // SelectionChanged only refreshes the address box, while SelectionDidChange also
            // refreshes the precedent and dependent counts.
            GlobalControlEvents.SelectionChanged += GlobalControlEvents_SelectionChanged;
            GlobalControlEvents.SelectionDidChange += GlobalControlEvents_SelectionDidChange;
        }

        /// <summary>
        /// When the selection is changed, the formula graph node that corresponds to the current
        /// selection will be shown in the text box.
        /// </summary>
        private void GlobalControlEvents_SelectionDidChange(object sender, Spreadsheet.EventSources.SelectionChangedEventArgs e)
        {
            // Quoted sheet names are unquoted, e.g. "'My Sheet'!A1" becomes "'My Sheet!A1" after
            // Replace and "My Sheet!A1" after Substring(1).
            string address = ExcelLib.ActiveRange.FullAddress;
            if (address.StartsWith("'"))
            {
                address = address.Replace("'!", "!").Substring(1);
            }
            ed.Text = address;

            // An address the graph does not know gives a null node, and the status then shows 0
            // for both counts.
            var node = graph.GetFormulaNode(address);
            StatusText.Text = $"Precedents = {node?.Precedents?.Count ?? 0}, Dependents = {node?.Dependents?.Count ?? 0}";
        }

        private void GlobalControlEvents_SelectionChanged(object sender, Spreadsheet.EventSources.SelectionChangedEventArgs e)
        {
            string address = ExcelLib.ActiveRange.FullAddress;
            if (address.StartsWith("'"))
            {
                address = address.Replace("'!", "!").Substring(1);
            }
            ed.Text = address;
        }

        /// <summary>
        /// Clicking onto a graph node selects the correspoinding formula cell, and shows the precedents and dependents of that node
        /// </summary>
        private void C_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            GraphNode source = null;

            // Only a hit on a Border whose templated parent is a GraphNode counts as a node click;
            // clicks on empty canvas change nothing.
            var element = c.InputHitTest(e.GetPosition(c)) as Border;
            if (element != null)
            {
                if (element.TemplatedParent is GraphNode)
                {
                    source = element.TemplatedParent as GraphNode;

                    ed.Text = source.NodeText;
                    ExcelLib.Goto(ed.Text);

                    var node = graph.GetFormulaNode(source.NodeText);

                    if (node != null)
                    {
                        // The status line keeps its old text when the graph has no node for this
                        // address.
                        StatusText.Text = $"Precedents = {node?.Precedents?.Count ?? 0}, Dependents = {node?.Dependents?.Count ?? 0}";
                    }
                }
            }
        }

        private void C_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only a release that ends a press on a node is marked handled.
            if (_isDown)
            {
                DragFinished(false);
                e.Handled = true;
            }
        }

        private void DragFinished(bool cancelled)
        {
            // Releases the capture taken in C_PreviewMouseDown.
            Mouse.Capture(null);
            if (_isDragging)
            {
                if (cancelled)
                {
                    _originalElement.Top = _originalTop;
                    _originalElement.Left = _originalLeft;
                }
            }

            _isDragging = false;
            _isDown = false;
        }

        private void C_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_isDown)
            {
                if (!_isDragging)
                {
                    // Small jitter during a click stays below the system drag distance, so the
                    // node does not move.
                    if (Math.Abs(e.GetPosition(c).X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                        Math.Abs(e.GetPosition(c).Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {
                        DragStarted();
                    }
                }

                if (_isDragging)
                {
                    DragMoved();
                }
            }
        }

        private void C_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Presses on the bare canvas start no drag.
            if ((e.Source != c) && ((e.Source as DependencyObject) is GraphNode))
            {
                _isDown = true;
                _startPoint = e.GetPosition(c);
                _originalElement = e.Source as GraphNode;
                // Capturing on the canvas keeps move and release events coming here even when the
                // pointer leaves it.
                c.CaptureMouse();
            }
        }

        private void DragStarted()
        {
            _isDragging = true;
            _originalLeft = Canvas.GetLeft(_originalElement);
            _originalTop = Canvas.GetTop(_originalElement);
        }

        private void DragMoved()
        {
            // The node's Left and Top are set to the pointer position; the offset between
            // _startPoint and the node is not applied.
            Point currentPosition = Mouse.GetPosition(c);
            _originalElement.Left = currentPosition.X;
            _originalElement.Top = currentPosition.Y;
        }


        /// <summary>
        /// Reloads the formula graph. Useful for when doing changes in the spreadsheet - the graph doesn't update automatically
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The old drawing is cleared first, then the graph is rebuilt from the spreadsheet and
            // the totals are shown.
            graph.ClearVisualization(c);
            graph.Reload();
            SetDefaultStatusText();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Precedents and dependents get the address upper-cased; the chain and cycle buttons
            // pass the text as typed.
            graph.VisualizePrecedents(c, ed.Text.ToUpper());
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            graph.VisualizeDependents(c, ed.Text.ToUpper());
        }


        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            graph.VisualizeChain(c, ed.Text);
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            graph.VisualizeCycle(c, ed.Text);
        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            graph.ClearVisualization(c);
        }

        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            // Zoom out one step, e.g. index 4 (1.0) to 3 (0.75); nothing changes at 0.1.
            if (zoomIndex > 0)
            {
                zoomIndex--;
                c.RenderTransform = new ScaleTransform { ScaleX = GetZooms()[zoomIndex], ScaleY = GetZooms()[zoomIndex] };
            }
        }

        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            // Zoom in one step, e.g. index 4 (1.0) to 5 (1.25); nothing changes at 2.
            if (zoomIndex < GetZooms().Count - 1)
            {
                zoomIndex++;
                c.RenderTransform = new ScaleTransform { ScaleX = GetZooms()[zoomIndex], ScaleY = GetZooms()[zoomIndex] };
            }
        }

        private List<double> GetZooms()
        {
            if (zooms == null)
            {
                // The list is built on first use and reused after that.
                zooms = new List<double> { 0.1, 0.25, 0.5, 0.75, 1, 1.25, 1.5, 2 };
            }

            return zooms;
        }

        private void SetDefaultStatusText()
        {
            // Graph-wide totals, shown after a reload when no single node is in focus.
            StatusText.Text = $"Total Formulas = {graph.GetNumberOfFormulas()}, Total Deps = {graph.GetNumberOfDeps()}";
        }
    }
}
