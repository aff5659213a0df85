/*
 * Data for a row or column resize drag: the start point, which axis, the item's position and
 * index, its allowed position range, and an offset.
 */
using System;
using System.Windows;
using Spreadsheet.Utils;

namespace Spreadsheet.EventSources
{
    public class RequestRowColumnResizeArg
    {
        public Point StartPoint { get; set; }
        public bool IsRow { get; set; }
        public int ItemPosition { get; set; }
        public int MinimalPosition { get; set; }
        public int Index { get; set; }

        public int MaximalPosition { get; set; }

        public double Offset { get; set; }
    }
}
