/*
 * Splits a length into parts aligned to device pixels that add up to the snapped total, giving
 * leftover whole pixels to the trailing parts.
 */
using System;
using QuareFen;
using QuareFen.Diagnostics;
using OfficeSuite.Framework.Wpf;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	internal static class Calculations
	{
		public static double[] DistributeLengthToPixelSnappedParts(double availableLength, int partsCount,
			DevicePixelSnap devicePixelSnap)
		{
			var result = new double[partsCount];

			// A partsCount of 0 returns an empty array.
			if (partsCount > 0)
			{
				var snappedLength = devicePixelSnap.SnapValue(availableLength);
				var baseSize = devicePixelSnap.FloorValue(snappedLength / partsCount);
				var baseTotalSize = baseSize * partsCount;
				DebugHelper.AssertWithoutMessage(DoubleUtil.LessThanOrClose(baseTotalSize, snappedLength),
					"DistributeLengthToPixelSnappedParts");
				// For example, with a snapped length of 11, 3 parts, a floored base of 3 and a
				// pixel size of 1, two pixels are left over, giving [3, 4, 4].
				var additionalPixelsToAdd =
					(int)Math.Round((snappedLength - baseTotalSize) / devicePixelSnap.PixelSize);

				// Filling from the end makes the last parts the larger ones.
				for (int i = result.Length - 1; i >= 0; i--)
				{
					var partSize = baseSize;

					if (additionalPixelsToAdd > 0)
					{
						partSize += devicePixelSnap.PixelSize;
						additionalPixelsToAdd--;
					}

					result[i] = partSize;
				}
			}

			return result;
		}
	}
}
