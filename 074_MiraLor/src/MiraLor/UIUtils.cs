/*
 * WPF helpers for the ribbon UI: closing every open popup under an element, turning bools into
 * visibility, picking a picture file with a known MIME type, and running an action after a dialog
 * is accepted.
 */
using DocumentLibrary;
using Fluent;
using Microsoft.Win32;
using QuareFen.Wpf.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace MiraLor
{
    public static class UIUtils
    {
        /// <summary>
        /// Builds "Image Files|*.emf;*.wmf;...;*.svg;", which ends with a trailing semicolon.
        /// </summary>
        public static readonly string INSERT_PICTURE_DIALOG_FILTER = new[]
        {
            ".emf", ".wmf",
            ".jpg", ".jpeg", ".png",
            ".gif", ".tif", ".tiff", ".bmp",
            ".svg"
        }.Aggregate("Image Files|", (result, ext) => result += $"*{ext};");

        /// <summary>
        /// Walks the visual tree depth first. When an element is one of the listed dropdown
        /// controls, it is closed and its children are not visited; any other element has each of
        /// its children searched.
        /// </summary>
        public static void CloseChildPopupsAndDropdowns(System.Windows.DependencyObject element)
        {
            if (element is Fluent.MenuItem menuItem)
            {
                menuItem.IsSubmenuOpen = false;
                return;
            }
            if (element is Fluent.SplitButton splitButton)
            {
                splitButton.IsDropDownOpen = false;
                return;
            }
            if (element is MSColorPicker colorPicker)
            {
                colorPicker.IsDropDownOpen = false;
                return;
            }
            if (element is Fluent.DropDownButton ribbonDropDownButton)
            {
                ribbonDropDownButton.IsDropDownOpen = false;
                return;
            }
            if (element is OfficeSuite.Controls.Wpf.DropDownButton.DropDownButton officeSuiteDropDownButton)
            {
                officeSuiteDropDownButton.IsOpen = false;
                return;
            }
            if (element is InRibbonGallery ribbonGallery)
            {
                ribbonGallery.IsDropDownOpen = false;
                return;
            }

            int childCount = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < childCount; i++)
            {
                CloseChildPopupsAndDropdowns(VisualTreeHelper.GetChild(element, i));
            }
        }

        /// <summary>
        /// False maps to Collapsed, so the element also gives up its layout space.
        /// </summary>
        public static Visibility ToVisibility(this bool b) => b ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Returns (null, null) when the dialog is cancelled or GetMimeForFile finds no MIME type
        /// for the chosen file.
        /// </summary>
        public static (string? path, string? mime) InsertPicture()
        {
            OpenFileDialog? dialog = new OpenFileDialog { Filter = INSERT_PICTURE_DIALOG_FILTER };
            if (dialog?.ShowDialog() == true &&
                dialog.FileName is string path &&
                ClipboardPictureUtils.GetMimeForFile(path) is {} mime)
            {
                return (path, mime);
            }

            return (null, null);
        }

        /// <summary>
        /// ShowDialog blocks modally; the action runs only when the dialog result is true, so
        /// Cancel and closing the window skip it.
        /// </summary>
        public static void OnOK<T>(this T w, Action<T> action) where T : Window
        {
            if (w.ShowDialog() == true)
            {
                action(w);
            }
        }

    }
}
