/*
 * Builds tiled checkerboard brushes in a given solid colour and caches them, so that equal
 * requests return the same frozen brush.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using OfficeSuite.Framework.Wpf;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	public class DashBrushes
	{
		/// <summary>
		/// As a record, two parameter sets with equal values act as the same cache key.
		/// </summary>
		private record DashBrushParameters
		{
			public required double DpiScale { get; init; }
			public required double DashLength { get; init; }
			public required double DashSpace { get; init; }
		}

		/// <summary>
		/// Outer key is the brush instance: DependencyObject equality is by reference, so separate
		/// brushes of the same colour get separate entries. Entries are never removed.
		/// </summary>
		private static readonly Dictionary<SolidColorBrush, Dictionary<DashBrushParameters, Brush>>
			dashBrushesCache = new();

		public static Brush GetDashBrush(double dashLength, double dashSpace, DevicePixelSnap devicePixelSnap,
			SolidColorBrush solidColorBrush)
		{
			if (!dashBrushesCache.TryGetValue(solidColorBrush,
				out var colorBrushDictionary))
			{
				colorBrushDictionary = new Dictionary<DashBrushParameters, Brush>();
				dashBrushesCache.Add(solidColorBrush, colorBrushDictionary);
			}

			var dashBrushParameters = new DashBrushParameters
			{
				DashLength = dashLength, DashSpace = dashSpace, DpiScale = devicePixelSnap.DpiScale
			};
			
			if (!colorBrushDictionary.TryGetValue(dashBrushParameters, out var brush))
			{
				brush = CreateBrush(dashLength, dashSpace, devicePixelSnap, solidColorBrush);
				colorBrushDictionary.Add(dashBrushParameters, brush);
			}

			return brush;
		}

		/// <summary>
		/// The tile is a square of twice the snapped dash length. It holds a square at the top left
		/// and another at the bottom right, which tile into a checkerboard. Example: a snapped
		/// length of 2 gives a 4x4 tile with squares at (0,0)–(2,2) and (2,2)–(4,4).
		/// </summary>
		private static Brush CreateBrush(double dashLength, double dashSpace, DevicePixelSnap devicePixelSnap,
			SolidColorBrush solidColorBrush)
		{
			double snappedDashLength = devicePixelSnap.SnapValue(dashLength);
			double snappedDashSpace = snappedDashLength;

			DrawingBrush dashBrush = new();
			{
				DrawingGroup drawingGroup = new();
				{
					GeometryDrawing zeroDrawing = new();
					GeometryGroup geometryGroup = new();
					RectangleGeometry rectangle1 = new();
					RectangleGeometry rectangle2 = new();
					rectangle1.Rect = new Rect(0, 0, snappedDashLength, snappedDashLength);
					rectangle2.Rect = new Rect(snappedDashLength, snappedDashLength, snappedDashSpace, snappedDashSpace);
					// Freezing makes the pieces read-only, so one cached brush can be shared by
					// every caller.
					rectangle1.Freeze();
					rectangle2.Freeze();
					geometryGroup.Children.Add(rectangle1);
					geometryGroup.Children.Add(rectangle2);
					geometryGroup.Freeze();

					zeroDrawing.Brush = solidColorBrush;
					zeroDrawing.Geometry = geometryGroup;
					if (zeroDrawing.CanFreeze)
					{
						zeroDrawing.Freeze();
					}

					drawingGroup.Children.Add(zeroDrawing);

					if (drawingGroup.CanFreeze)
					{
						drawingGroup.Freeze();
					}
				}

				dashBrush.TileMode = TileMode.Tile;
				// Absolute viewport units tie the tile size to device-independent units rather
				// than to the painted area.
				dashBrush.ViewportUnits = BrushMappingMode.Absolute;
				dashBrush.Viewport = new Rect(0, 0, snappedDashLength + snappedDashSpace, snappedDashLength + snappedDashSpace);
				dashBrush.Drawing = drawingGroup;
				if (dashBrush.CanFreeze)
				{
					dashBrush.Freeze();
				}
			}

			return dashBrush;
		}
	}
}
