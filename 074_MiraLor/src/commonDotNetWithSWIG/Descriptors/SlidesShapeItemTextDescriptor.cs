/*
 * Maps a shape item group number to its display string from OfficeStrings, with ten entries for
 * groups 0 through 9 and null for any other number. The class holds no state.
 */
using OfficeSuite.Localization.Resources;
using System;

namespace commonDotNetWithSWIG.Descriptors
{
    internal static class SlidesShapeItemTextDescriptor
    {
        /// <summary>
        /// Group k returns SlidesShapeItemStringk, so group 3 gives SlidesShapeItemString3.
        /// </summary>
        public static String GetDescription(int groupId)
        {
            switch (groupId)
            {
                case 0:
                    return OfficeStrings.SlidesShapeItemString0;
                case 1:
                    return OfficeStrings.SlidesShapeItemString1;
                case 2:
                    return OfficeStrings.SlidesShapeItemString2;
                case 3:
                    return OfficeStrings.SlidesShapeItemString3;
                case 4:
                    return OfficeStrings.SlidesShapeItemString4;
                case 5:
                    return OfficeStrings.SlidesShapeItemString5;
                case 6:
                    return OfficeStrings.SlidesShapeItemString6;
                case 7:
                    return OfficeStrings.SlidesShapeItemString7;
                case 8:
                    return OfficeStrings.SlidesShapeItemString8;
                case 9:
                    return OfficeStrings.SlidesShapeItemString9;
                // Groups below 0 or above 9, such as 10, return null, which callers must handle.
                default:
                    return null;
            }
        }
    }
}
