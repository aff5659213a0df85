/*
 * Serves a spreadsheet copy or cut as a WPF IDataObject whose formats are rendered on demand.
 * Values passed to SetData live in _storedData and take precedence; format names from
 * getCopyFormats sit in _availableData with a null value until GetData asks for one, which renders
 * it through getCopyCutData and caches the result, either inline data marked by a leading
 * character code 1 or a file path. Dictionary work runs on the application dispatcher, and
 * clearData swaps the cache out so old files are deleted later at idle priority.
 */
using ExcelLibInterop;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using static ExcelLibInterop.ExcelLib;
using DrawImage = System.Drawing.Image;

namespace Spreadsheet.Utils
{
    public class ExcelCopyObject : IDataObject
    {
        /// <summary>
        /// Maps each format name to its cached rendering: null means not yet rendered, a string
        /// starting with character code 1 holds inline bytes, anything else is a file path.
        /// </summary>
        private Dictionary<string, string> _availableData;

        /// <summary>
        /// Explicit SetData values keyed by exact (ordinal) format name; GetData and GetDataPresent
        /// check these before any rendered format.
        /// </summary>
        private readonly Dictionary<string, object> _storedData =
            new Dictionary<string, object>(StringComparer.Ordinal);

        private bool _cut;
        private DataObject _clipboardDataObj;
        private List<SelectionPosAndVisibility> _copyCutRectRects;
        /// <summary>
        /// Random 32-hex-digit token, unique per instance, stamped onto each clipboard DataObject
        /// passed to setClipboardDataObject.
        /// </summary>
        private readonly string _clipboardOwnerToken = Guid.NewGuid().ToString("N");
        /// <summary>
        /// Starts false, so the first CopyCutItems read fetches the rectangles.
        /// </summary>
        private bool _validRect;

        public ExcelCopyObject(bool cut)
        {
            // Passed to getCopyCutData for every format that gets rendered.
            _cut = cut;
            _availableData = new Dictionary<string, string>();
            SkipLarge = false;
        }

        public bool Cutting
        {
            get { return _cut; }
        }

        public bool SkipLarge { get; set; }

        public bool isCurrent()
        {
            return ExcelClipboard.isCurrent(_clipboardDataObj);
        }

        /// <summary>
        /// Sets the actual clipboard data object.
        /// </summary>
        public void setClipboardDataObject(DataObject dataObj)
        {
            // Only a non-null object is stamped; null still replaces the stored object, so
            // isCurrent is then asked about null.
            dataObj?.SetData(ExcelClipboard.OwnerTokenClipboardFormat, _clipboardOwnerToken);
            _clipboardDataObj = dataObj;
        }

        public void invalidateRect()
        {
            _validRect = false;
        }

        public List<CopyCutItem> CopyCutItems
        {
            get
            {
                if (!_validRect)
                {
                    // Rectangles are refetched while the flag is false, for example after
                    // invalidateRect; each read wraps them in new CopyCutItem objects, so callers
                    // get a fresh list.
                    _copyCutRectRects = getCopyCutRects();
                }

                var ret = new List<CopyCutItem>();
                foreach (var p in _copyCutRectRects)
                {
                    ret.Add(new CopyCutItem(p));
                }

                return ret;
            }
        }

        public bool VisibleOnSheet
        {
            get
            {
                if (hasCopyCutRange(false))
                {
                    // Visible only when a copy/cut range exists and at least one item has positive
                    // width and height; zero-sized items alone give false.
                    return CopyCutItems.Any(item => item.Width > 0 && item.Height > 0);
                }

                return false;
            }
        }
        /// <summary>
        /// Runs later at ApplicationIdle on the UI dispatcher, so deletion does not block the
        /// caller. Each pass nulls empty or inline entries, deletes the files it can and, if any
        /// delete threw, posts another pass with n-1; clearData passes 1000, allowing up to 1000
        /// retries. Missing files are only logged.
        /// </summary>
        private void clearDataIdle(Dictionary<string, string> availableData, int n)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (Action)(() =>
            {
                // Keys are copied first so entries can be set to null inside the loop without
                // enumerating the live dictionary.
                string[] t = new string[availableData.Count];
                availableData.Keys.CopyTo(t, 0);
                var ndel = 0;
                for (var k = t.Length; k-- > 0;)
                {
                    if (!string.IsNullOrEmpty(t[k]))
                    {
                        var t2 = availableData[t[k]];
                        if (string.IsNullOrEmpty(t2) || t2[0] == 1)
                        {
                            // string or MetaFile
                            availableData[t[k]] = null;
                        }
                        else
                        {
                            if (!File.Exists(t2))
                            {
                                QuareFen.Logging.Log.WriteDebug("clearDataIdle", "file <" + t2 +
                                                                                    "> does not exist and not deleted!");
                            }
                            else
                            {
                                try
                                {
                                    File.Delete(t2);
                                    availableData[t[k]] = null;
                                }
                                catch
                                {
                                    // A file still held open, such as by an Image or FileStream
                                    // that GetData returned, makes File.Delete throw; its entry
                                    // keeps the path so the next pass tries again.
                                    ++ndel;
                                }
                            }
                        }
                    }
                }

                if (ndel != 0 && n > 0)
                {
                    clearDataIdle(availableData, n - 1);
                }
            }));
        }

        /// <summary>
        /// With preserveFormats false, stored values and the clipboard object go too; with true
        /// those stay and only renderings are dropped, leaving each known format name null so
        /// GetData renders it again. The old dictionary goes to idle cleanup and is never consulted
        /// by later lookups.
        /// </summary>
        private void clearData(bool preserveFormats)
        {
            if (!preserveFormats)
            {
                _clipboardDataObj = null;
                _storedData.Clear();
            }

            if (_availableData != null && _availableData.Count > 0)
            {
                var dict1 = _availableData;
                _availableData = new Dictionary<string, string>();
                if (preserveFormats)
                {
                    foreach (var s in dict1.Keys)
                    {
                        _availableData[s] = null;
                    }
                }

                clearDataIdle(dict1, 1000);
            }
        }

        /// <summary>
        /// DPI of the cached renderings; it starts at 0, so the first GetData that reads a nonzero
        /// DPI discards and re-renders the cache.
        /// </summary>
        private int _lastDPI;

        public void clear()
        {
            // Checked before clearData, which nulls the _clipboardDataObj that isCurrent relies
            // on.
            if (isCurrent())
            {
                _clipboardDataObj = null;
                ExcelClipboard.clear();
            }

            clearData(false);
            setCopyCutRange(true);
        }

        /// <summary>
        /// A type's full name is its format key; a null type yields null, which SetData(Type,
        /// object) rejects and GetData(Type) answers with null.
        /// </summary>
        string FormatName(Type format)
        {
            if (format == null)
            {
                return null;
            }

            return format.FullName;
        }

        private static string ReadUnicodeTextFile(string fname)
        {
            // Reads UTF-16 text and trims trailing NUL characters, so "abc\0\0" becomes "abc".
            return File.ReadAllText(fname, Encoding.Unicode).TrimEnd('\0');
        }

        /// <summary>
        /// Adds format names not yet known, with null; existing entries keep their cached value,
        /// and a null list or empty names are skipped.
        /// </summary>
        private void EnsureAvailableFormats()
        {
            var formats = getCopyFormats();
            if (formats == null)
            {
                return;
            }

            foreach (var name in formats)
            {
                if (!string.IsNullOrEmpty(name) && !_availableData.ContainsKey(name))
                {
                    _availableData[name] = null;
                }
            }
        }

        private string[] MergeFormats()
        {
            EnsureAvailableFormats();
            // Union of rendered and stored format names with ordinal duplicates removed.
            return _availableData.Keys
                .Concat(_storedData.Keys)
                .Distinct(StringComparer.Ordinal)
                .ToArray();
        }

        #region IDataObject Members

        public void SetData(object data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // The object's runtime type, via its full name, becomes the format.
            SetData(data.GetType(), data);
        }

        public void SetData(Type format, object data)
        {
            var name = FormatName(format);
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("format");
            }

            SetData(name, data, true);
        }

        public void SetData(string format, object data)
        {
            SetData(format, data, true);
        }

        public void SetData(string format, object data, bool autoConvert)
        {
            if (string.IsNullOrEmpty(format))
            {
                throw new ArgumentNullException("format");
            }

            // autoConvert is ignored; a later value for the same format replaces the earlier one,
            // and null is stored as a value.
            _storedData[format] = data;
        }

        public object GetData(Type format)
        {
            return GetData(FormatName(format), true);
        }

        public bool GetDataPresent(Type format)
        {
            return GetDataPresent(FormatName(format), true);
        }

        public bool GetDataPresent(string format)
        {
            return GetDataPresent(format, true);
        }

        public bool GetDataPresent(string format, bool autoConvert)
        {
            if (string.IsNullOrEmpty(format))
            {
                return false;
            }

            // Runs synchronously on the UI dispatcher, where the caches change; a stored value
            // answers true without fetching the format list.
            return Application.Current.Dispatcher.Invoke(() =>
            {
                if (_storedData.ContainsKey(format))
                {
                    return true;
                }

                EnsureAvailableFormats();
                return _availableData.ContainsKey(format);
            });
        }

        public string[] GetFormats()
        {
            return GetFormats(true);
        }

        public string[] GetFormats(bool autoConvert)
        {
            return Application.Current.Dispatcher.Invoke(() => MergeFormats());
        }

        public object GetData(string format)
        {
            return GetData(format, true);
        }

        public object GetData(string format, bool autoConvert)
        {
            if (string.IsNullOrEmpty(format))
            {
                return null;
            }

            // Stored values are returned as given, ahead of any rendered format.
            if (_storedData.TryGetValue(format, out var storedValue))
            {
                return storedValue;
            }

            string fname = null;
            Application.Current.Dispatcher.Invoke(() =>
            {
                EnsureAvailableFormats();

                var menuDPI = 96;
                menuDPI = QuareFen.Wpf.Utils.UIHelper.GetCurrentDPI();
                // A DPI change keeps format names but discards every cached rendering, since
                // getCopyCutData is given the DPI.
                if (_lastDPI != menuDPI)
                {
                    _lastDPI = menuDPI;
                    clearData(true);
                }

                // Unknown formats are logged and leave fname null, which ends in the final "no
                // data" log and null.
                if (!_availableData.TryGetValue(format, out fname))
                {
                    QuareFen.Logging.Log.WriteRelease("ExcelCopyObject",
                        "asking for unsupported format " + format);
                    return;
                }

                if (fname == null)
                {
                    // Rendered once and cached; an empty result is cached too and not re-rendered,
                    // so that format keeps returning null until the cache is cleared.
                    _availableData[format] = fname = getCopyCutData(format, _cut, menuDPI, SkipLarge);
                }
            });

            if (!string.IsNullOrEmpty(fname))
            {
                // Inline data: each character after the marker contributes its low byte and a zero
                // byte ends the array, so the marker followed by "AB" gives {65, 66, 0}.
                if (fname[0] == 1)
                {
                    var b = new byte[fname.Length];
                    b[fname.Length - 1] = 0;
                    for (var n = fname.Length; n-- > 1;)
                    {
                        b[n - 1] = (byte)(fname[n] & 0xff);
                    }

                    return new MemoryStream(b);
                }

                if (!File.Exists(fname))
                {
                    QuareFen.Logging.Log.WriteRelease("ExcelCopyObject", "File " + fname + " does not exist!");
                }
                else
                {
                    try
                    {
                        // Bitmap and UnicodeText are decoded from the file; any other format comes
                        // back as an open read-only FileStream for the caller to dispose.
                        if (format == DataFormats.Bitmap)
                        {
                            return DrawImage.FromFile(fname);
                        }

                        if (format == DataFormats.UnicodeText)
                        {
                            return ReadUnicodeTextFile(fname);
                        }

                        return new FileStream(fname, FileMode.Open, FileAccess.Read);
                    }
                    catch
                    {
                        // A read failure falls through to the final log and returns null.
                        QuareFen.Logging.Log.WriteRelease("ExcelCopyObject", "can't read from " + fname);
                    }
                }
            }

            QuareFen.Logging.Log.WriteRelease("ExcelCopyObject", "no data for " + format + " at all");
            return null;
        }

        #endregion
    }
}
