namespace MiraLor.Controls
{
    using DocumentLibrary;

    /// <summary>
    /// Holds a display name for one chart element, built from a localized format string whose empty
    /// placeholders are then tidied away.
    /// </summary>
    public class ChartElementsInfo
    {
        public string Name { get; set; }
        public string FormatActionName { get; set; }

        public string DisplayName { get { return Name; } }
        public ChartElementInformation Information { get; set; }

        public ChartElementId ChartElementId { get; set; }

        // The actual values will be different based on order and type, so don't hardcode them.
        public void GetAxisName(string localized, ChartElementInformation sel)
        {
            // A null or empty format leaves Name unchanged.
            if (string.IsNullOrEmpty(localized)) return;
            string orientation = OrientationName.GetName(sel.getOrientation());
            string axisType = AxisTypeName.GetName(sel.getAxisType());
            string axisOrder = AxisOrderName.GetName(sel.getAxisOrder(), false); // false: In name, use "primary" and "secondary", not the placement
            // The format receives orientation, type and order as {0}, {1} and {2}; a translation
            // may reorder or omit them.
            Name = string.Format(localized, orientation, axisType, axisOrder);
            FixEmptyParams();
        }

        // if seriesIndex == -1, any number can be used.
        public void GetSerieName(string localized, IChartEditor chartEditor, uint seriesIndex, string text)
        {
            if (string.IsNullOrEmpty(localized)) return;
            // seriesIndex is unsigned, so this branch is never taken and index 0 takes the
            // numbered path.
            if (seriesIndex < 0)
            {
                Name = string.Format(localized, "", text ?? "");
            }
            else
            {
                // Use display name, if it is non-empty.
                string displayName = chartEditor.doesSerieHaveDisplayName(seriesIndex) ? chartEditor.getSerieDisplayName(seriesIndex) : null;
                if (string.IsNullOrEmpty(displayName))
                    Name = string.Format(localized, seriesIndex + 1, text ?? "");
                else
                    Name = string.Format(localized, "\"" + displayName + "\"", text ?? "");
            }
            FixEmptyParams();
        }

        // if seriesIndex == -1, any number can be used.
        public void GetSerieName(string localized, IChartEditor chartEditor, uint seriesIndex, uint otherIndex = 0)
        {
            if (string.IsNullOrEmpty(localized)) return;
            if (seriesIndex < 0)
            {
                Name = string.Format(localized, "", otherIndex);
            }
            else
            {
                // Use display name, if it is non-empty.
                string displayName = chartEditor.doesSerieHaveDisplayName(seriesIndex) ? chartEditor.getSerieDisplayName(seriesIndex) : null;
                if (string.IsNullOrEmpty(displayName))
                    Name = string.Format(localized, seriesIndex + 1, otherIndex);
                else
                    Name = string.Format(localized, "\"" + displayName + "\"", otherIndex);
            }
            FixEmptyParams();
        }

        // Remove () with empty params.
        void FixEmptyParams()
        {
            if (Name == null) return;
            int index = 0;
            string what = "()";
            int length = 2;
            while (index >= 0)
            {
                index = Name.IndexOf(what, index);
                if (index >= 0)
                {
                    // The index is not advanced, so adjacent matches created by a removal are
                    // caught on the next pass.
                    Name = Name.Remove(index, length);
                }
                else if (what == "()")
                {
                    // Collapse double spaces left behind by the removal.
                    what = "  ";
                    length = 1;
                    index = 0;
                }
            }
            Name = Name.Trim();
        }
    }
}
