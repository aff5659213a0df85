/*
 * Wraps each clipboard read, write and check in a loop of up to ten attempts, sleeping 10 ms after
 * each failed one, so a clipboard briefly held by another process is retried for about 100 ms
 * before giving up. Exceptions are swallowed; after the last failure, reads return null and checks
 * and writes return false. Ownership is tracked through an owner token string stored under its own
 * data format: isCurrent compares the token on the live clipboard with the caller's token, and
 * falls back to Clipboard.IsCurrent when the object carries no token.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System;

namespace Spreadsheet.Utils
{
    // this class implements wrapper over System.Windows.Clipboard, which performs a few retries
    public class ExcelClipboard
    {
        /// <summary>
        /// Data format name under which a copied data object carries its owner token string.
        /// </summary>
        public const string OwnerTokenFormat = "Spreadsheet.ExcelClipboard.OwnerToken";

        /// <summary>
        /// Returns the live clipboard data object, or null if all ten attempts throw.
        /// </summary>
        static IDataObject getDataObject()
        {
            for (var i = 0; i < 10; ++i)
            {
                try
                {
                    return Clipboard.GetDataObject();
                }
                catch (Exception)
                {
                }
                Thread.Sleep(10);
            }
            return null;
        }

        static string getOwnerToken(IDataObject dataObject)
        {
            // A missing object or format gives null, as does a payload that is not a string.
            if ((dataObject == null) || !dataObject.GetDataPresent(OwnerTokenFormat))
            {
                return null;
            }

            return dataObject.GetData(OwnerTokenFormat) as string;
        }

        /// <summary>
        /// Stops at the first successful clear; if every attempt throws, the clipboard is left as
        /// it was and the caller is not told.
        /// </summary>
        public static void clear()
        {
            for (var i = 0; i < 10; ++i)
            {
                try
                {
                    Clipboard.Clear();
                }
                catch (Exception)
                {
                    Thread.Sleep(10);
                    continue;
                }
                break;
            }
        }

        public static bool isCurrent(DataObject obj)
        {
            if (obj == null)
                return false;

            // A token on the object takes precedence over Clipboard.IsCurrent: the object counts
            // as current when the clipboard now holds the same token, even if the clipboard's data
            // object is a different instance.
            string ownerToken = getOwnerToken(obj);
            if (!string.IsNullOrEmpty(ownerToken))
                return isCurrent(ownerToken);

            for (var i = 0; i < 10; ++i)
            {
                try
                {
                    return Clipboard.IsCurrent(obj);
                }
                catch (Exception)
                {
                }
                Thread.Sleep(10);
            }
            return false;
        }

        /// <summary>
        /// Null or empty tokens are never current, so two empty tokens cannot match.
        /// </summary>
        public static bool isCurrent(string ownerToken)
        {
            if (string.IsNullOrEmpty(ownerToken))
                return false;

            // Ordinal comparison; a clipboard with no token yields null and so no match.
            return String.Equals(getOwnerToken(getDataObject()), ownerToken, StringComparison.Ordinal);
        }

        public static bool containsText(TextDataFormat format)
        {
            for (var i = 0; i < 10; ++i)
            {
                try
                {
                    return Clipboard.ContainsText(format);
                }
                catch (Exception)
                {
                }
                Thread.Sleep(10);
            }
            return false;
        }
        public static string getText(TextDataFormat format)
        {
            for (int i = 0; i < 10; ++i)
            {
                try
                {
                    return Clipboard.GetText(format);
                }
                catch (Exception)
                {
                }
                Thread.Sleep(10);
            }
            return null;
        }
        public static object getData(string format)
        {
            for (int i = 0; i < 10; ++i)
            {
                try
                {
                    return Clipboard.GetData(format);
                }
                catch (Exception)
                {
                }
                Thread.Sleep(10);
            }
            return null;
        }
        public static bool containsData(string format)
        {
            for (int i = 0; i < 10; ++i)
            {
                try
                {
                    return Clipboard.ContainsData(format);
                }
                catch (Exception)
                {
                }
                Thread.Sleep(10);
            }
            return false;
        }

        public static BitmapSource getImage()
        {
            for (int i = 0; i < 10; ++i)
            {
                try
                {
                    return Clipboard.GetImage();
                }
                catch (Exception)
                {
                }
                Thread.Sleep(10);
            }
            return null;
        }
        public static bool containsImage()
        {
            for (int i = 0; i < 10; ++i)
            {
                try
                {
                    return Clipboard.ContainsImage();
                }
                catch (Exception)
                {
                }
                Thread.Sleep(10);
            }
            return false;
        }
        /// <summary>
        /// True once the set succeeds; false only after all ten attempts throw.
        /// </summary>
        public static bool setDataObject(Object obj)
        {
            for (int i = 0; i < 10; ++i)
            {
                try
                {
                    Clipboard.SetDataObject(obj);
                    return true;
                }
                catch (Exception)
                {
                }
                Thread.Sleep(10);
            }
            return false;
        }
        /// <summary>
        /// Defaults to Unicode text; returns true on success and false after ten failed attempts.
        /// </summary>
        public static bool setText(String str, TextDataFormat format = TextDataFormat.UnicodeText)
        {
            for (int i = 0; i < 10; ++i)
            {
                try
                {
                    Clipboard.SetText(str, format);
                    return true;
                }
                catch (Exception)
                {
                }
                Thread.Sleep(10);
            }
            return false;
        }
    }
}
