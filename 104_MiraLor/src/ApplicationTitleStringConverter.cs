/*
 * Builds a window title from nine bound values: a file name followed by eight status flags. When
 * the input has that shape, a long name is shortened and at most one status suffix from
 * SharedStrings is appended, picked by a fixed priority; otherwise EldaNix.ApplicationName is
 * returned.
 */
using System;
using System.Linq;
using MiraLor.Utils.ValueConverters;
using QuareFen.Localization.Resources;

namespace MiraLor
{
    public class ApplicationTitleStringConverter : BaseMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Exactly nine values with a string first are required; any other count or first type
            // gives the application name.
            if (values.Count() == 9 && values.First() is string)
            {
                var filenameString = values[0]?.ToString();
                if (!string.IsNullOrEmpty(filenameString))
                {
                    // A non-bool or null among the eight flags also falls back to the application
                    // name.
                    if (values.Skip(1).All(v => v is bool))
                    {
                        string filename = (string)values[0];
                        bool isEdited = (bool)values[1];
                        bool isSyncing = (bool)values[2];
                        bool isSavedToTelreZo = (bool)values[3];
                        bool isSavedToTelreZoOffline = (bool)values[4];
                        bool isWorkingOffline = (bool)values[5];
                        bool isPendingServerChanges = (bool)values[6];
                        bool isSavedToMyComputer = (bool)values[7];
                        bool isConversionMode = (bool)values[8];

                        // A 200-character name becomes its first 150 characters plus "...", 153 in
                        // all.
                        if (filename.Length > 150)
                        {
                            filename = filename.Substring(0, 150) + "...";
                        }

                        // Only the first true flag in this chain shows: offline, syncing, edited,
                        // pending server changes, saved to TelreZo, conversion mode, saved to my
                        // computer.
                        if (isWorkingOffline)
                        {
                            // While offline, the TelreZo-saved suffix depends on the offline-save
                            // flag, not on isSavedToTelreZo.
                            if (isSavedToTelreZoOffline)
                            {
                                return filename + " - " + SharedStrings.TitleBarSavedToTelreZo;
                            }
                            else
                            {
                                return filename + " - " + SharedStrings.TitleBarWorkingOffline;
                            }
                        }
                        else if (isSyncing)
                        {
                            return filename + " - " + SharedStrings.TitleBarSyncing;
                        }
                        else if (isEdited)
                        {
                            return filename + " - " + SharedStrings.TitleBarEdited;
                        }
                        else if (isPendingServerChanges)
                        {
                            return filename + " - " + SharedStrings.TitleBarPendingServerChanges;
                        }
                        else if (isSavedToTelreZo)
                        {
                            return filename + " - " + SharedStrings.TitleBarSavedToTelreZo;
                        }
                        else if (isConversionMode)
                        {
                            return filename + " - " + SharedStrings.SaveFileStatusText;
                        }
                        else if (isSavedToMyComputer)
                        {
                            return filename + " - " + SharedStrings.TitleBarSavedToMyPC;
                        }
                        else
                        {
                            // With no flag set, the title is the name alone, shortened if it was
                            // long.
                            return filename;
                        }
                    }
                }
            }

            return EldaNix.ApplicationName;
        }
    }
}
