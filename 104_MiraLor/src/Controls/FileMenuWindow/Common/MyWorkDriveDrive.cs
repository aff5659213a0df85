/*
 * Holds a drive letter and derives its display label from a localized prefix.
 */
using Prism.Mvvm;

namespace MiraLor.Controls.FileMenuWindow.Common
{
    public class MyWorkDriveDrive : BindableBase
    {
        public string DriveLetter { get; set; }
        /// <summary>
        /// Recomputed on each read: a DriveLetter of "D" gives the prefix, a space, then "D".
        /// </summary>
        public string DriveName => QuareFen.Localization.Resources.InternationalStrings.miStartFileMenuMyWorkDrive + " " + DriveLetter;
    }
}
