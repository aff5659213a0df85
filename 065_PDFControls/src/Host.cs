using Microsoft.ClearScript;
using Microsoft.ClearScript.V8;
using PDF;
using PDF.Core.JS;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Media;

namespace PDF.Controls
{
    public partial class Host : PDF.Host
    {
        /// <summary>
        /// Exposed to scripts as "msApp"; script calls to callback are routed to whatever handler
        /// is current.
        /// </summary>
        public sealed class V8Callback
        {
            public JSCallback CallbackHandler { get; set; }

            public object callback(object args)
            {
                var callbackArgs = Host.CreateCallbackArgs(args);
                var result = CallbackHandler?.Callback(callbackArgs);
                // A missing handler or an undefined result both reach the script as undefined.
                if (result == null || result.IsUndefined())
                {
                    return Undefined.Value;
                }

                return result.ToJson();
            }
        }

        private V8ScriptEngine mEngine;
        private V8Callback mCallback;

        /// <summary>
        /// Returns null when no system font matches, so the caller can try another fallback level.
        /// </summary>
        protected override PDF.SystemFont OnFindSystemFont(PDF.FontDescriptor descriptor, string cidFontCollection, int fallbackLevel, PDF.RichTextStyle style)
        {
            var glyphTypeface = SystemFontSelector.SelectFont(descriptor, cidFontCollection, fallbackLevel, style);
            if (glyphTypeface == null)
            {
                return null;
            }

            var weight = glyphTypeface.Weight.ToOpenTypeWeight();
            var isItalic = glyphTypeface.Style == FontStyles.Italic;
            var stretch = FontStretchToPercentage(glyphTypeface.Stretch);

            var uri = glyphTypeface.FontUri;
            return new SystemFont(uri.LocalPath, SystemFontSelector.GetFaceIndex(uri), weight, isItalic, stretch);
        }

        /// <summary>
        /// The engine is created on first use and reused, so globals defined by one script stay
        /// visible to later ones.
        /// </summary>
        protected override PDF.Core.JS.JSValue Evaluate(string script, PDF.Core.JS.JSCallback callback)
        {
            // Keeps the earlier handler so a nested Evaluate made from inside a callback puts it
            // back when it returns.
            var previousCallback = mCallback?.CallbackHandler;
            try
            {
                if (mEngine is null)
                {
                    mEngine = new V8ScriptEngine();
                    mCallback = new V8Callback();
                    mEngine.AddHostObject("msApp", mCallback);
                }

                mCallback.CallbackHandler = callback;
                var value = mEngine.Evaluate(string.IsNullOrEmpty(script) ? string.Empty : script);
                return Convert(value);
            }
            catch (System.Exception e)
            {
                // Script errors are passed to the callback and produce a null result; nothing is
                // rethrown.
                callback?.SetError(e.Message);
                return null;
            }
            finally
            {
                if (mCallback != null)
                {
                    mCallback.CallbackHandler = previousCallback;
                }
            }
        }

        /// <summary>
        /// Turns a V8 result into a JSValue; arrays go through JSON, other script objects through
        /// their own toString.
        /// </summary>
        private static PDF.Core.JS.JSValue Convert(object obj)
        {
            if (obj is null)
            {
                return PDF.Core.JS.JSValue.Null();
            }

            if (obj.GetType() == typeof(Undefined))
            {
                return PDF.Core.JS.JSValue.Undefined();
            }

            if (obj is int i)
            {
                return PDF.Core.JS.JSValue.FromInt(i);
            }

            if (obj is float f)
            {
                return PDF.Core.JS.JSValue.FromDouble(f);
            }

            if (obj is double d)
            {
                return PDF.Core.JS.JSValue.FromDouble(d);
            }

            if (obj is bool b)
            {
                return PDF.Core.JS.JSValue.FromBoolean(b);
            }

            if (obj is string s)
            {
                return PDF.Core.JS.JSValue.FromString(s);
            }

            // Arrays are matched by runtime type name because they also implement IScriptObject,
            // as other script objects do.
            if (obj is IScriptObject scriptObject && obj.GetType().Name == "V8Array")
            {
                return PDF.Core.JS.JSValue.ParseJson(JsonSerializer.Serialize(CreateArrayValue(scriptObject)));
            }

            if (obj is IScriptObject otherScriptObject)
            {
                return PDF.Core.JS.JSValue.FromString(System.Convert.ToString(InvokeToString(otherScriptObject)));
            }

            return PDF.Core.JS.JSValue.FromString(System.Convert.ToString(obj));
        }

        /// <summary>
        /// Builds a positional argument list; gaps between indices are filled with undefined, e.g.
        /// indices 0 and 2 give three entries.
        /// </summary>
        private static List<PDF.Core.JS.JSValue> CreateCallbackArgs(object args)
        {
            var result = new List<PDF.Core.JS.JSValue>();
            // Anything that is not a script object gives an empty argument list.
            if (args is not IScriptObject scriptObject)
            {
                return result;
            }

            foreach (var propertyIndex in scriptObject.PropertyIndices)
            {
                while (result.Count <= propertyIndex)
                {
                    result.Add(PDF.Core.JS.JSValue.Undefined());
                }

                result[propertyIndex] = Convert(scriptObject.GetProperty(propertyIndex));
            }

            return result;
        }

        /// <summary>
        /// Gaps in a sparse array become null, which serializes to JSON null.
        /// </summary>
        private static List<object> CreateArrayValue(IScriptObject scriptObject)
        {
            var result = new List<object>();
            foreach (var propertyIndex in scriptObject.PropertyIndices)
            {
                while (result.Count <= propertyIndex)
                {
                    result.Add(null);
                }

                result[propertyIndex] = CreateJsonValue(scriptObject.GetProperty(propertyIndex));
            }

            return result;
        }

        private static object CreateJsonValue(object obj)
        {
            if (obj is null || obj.GetType() == typeof(Undefined))
            {
                return null;
            }

            if (obj is int or float or double or bool or string)
            {
                return obj;
            }

            if (obj is IScriptObject scriptObject && obj.GetType().Name == "V8Array")
            {
                return CreateArrayValue(scriptObject);
            }

            if (obj is IScriptObject otherScriptObject)
            {
                return System.Convert.ToString(InvokeToString(otherScriptObject));
            }

            return System.Convert.ToString(obj);
        }

        /// <summary>
        /// Uses the script's own toString when there is one, so the text matches what the script
        /// would print.
        /// </summary>
        private static object InvokeToString(IScriptObject scriptObject)
        {
            if (scriptObject.GetProperty("toString") is IScriptObject)
            {
                return scriptObject.InvokeMethod("toString");
            }

            return scriptObject.ToString();
        }
    }
}
