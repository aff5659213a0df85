using PDFCommon.Settings;
using PDFCommon.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Markup;

#pragma warning disable 1591

namespace PDFCommon
{
    /// <summary>
    /// Maps property names to values for one annotation type.
    /// </summary>
    public class PropertyPairs : Dictionary<String, Object>
    {
    }
    /// <summary>
    /// Class to represent default annotation propeties
    /// </summary>
    public class AnnotationDefaultProperties : IXamlSerializable
    {
        /// <summary>
        /// Dictionary where the key is an annotation type, and the value is a
        /// dictionary of property name-property value pairs
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Dictionary<AnnotationEditorType, PropertyPairs> Properties { get; internal set; }
        /// <summary>
        /// Not serialized; set after loading so Save knows which file to overwrite.
        /// </summary>
        private string _xamlFilePath = null;

        /// <summary>
        /// Class constructor
        /// </summary>
        public AnnotationDefaultProperties()
        {
            Properties = new Dictionary<AnnotationEditorType, PropertyPairs>();
        }
        /// <summary>
        /// Load current class from its xaml form
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static AnnotationDefaultProperties LoadFromFile(string path)
        {
            return XamlSerializedFile.LoadFromFile<AnnotationDefaultProperties>(path);
        }

        /// <summary>
        /// Save current class to path
        /// </summary>
        public void Save()
        {
            try
            {
                XamlSerializedFile.Save(this);
            }
            catch (Exception)
            {
              
            }
        }

        /// <summary>
        /// Retreive specified default annotation property from current data
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="editorType"></param>
        /// <param name="propertyName"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        internal T GetDefaultPropery<T>(AnnotationEditorType editorType,
            string propertyName, T defaultValue)
        {
            // A null map only happens if serialization set one; then every lookup falls back to
            // the default.
            if (Properties == null)
            {
                return defaultValue;
            }

            // if it's not in there
            if (!Properties.ContainsKey(editorType))
            {
                // A lookup adds an empty entry for the type but does not save.
                Properties.Add(editorType, new PropertyPairs());
            }

            object cachedValue;
            // A stored value of another type counts as missing, so the caller's default is used.
            if (Properties[editorType].TryGetValue(propertyName, out cachedValue)
                // and has the wanted type
                && cachedValue is T)
            {
                return (T)cachedValue; // Return in the cached value
            }
            else // The cached value is missing or wrong
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Stores a default value for an annotation property
        /// </summary>
        /// <param name="editorType"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        internal void StoreDefaultProperty(AnnotationEditorType editorType, string name, object value)
        {
            // Null is never stored, so a saved default cannot be cleared this way.
            if(value == null)
            {
                return;
            }

            PropertyPairs pairs;
            if (Properties == null)
            {
                Properties = new Dictionary<AnnotationEditorType, PropertyPairs>();
            }
            if (!Properties.TryGetValue(editorType, out pairs))
            {
                pairs = new PropertyPairs();
                Properties[editorType] = pairs;
            }

            // This compares references, so a boxed value type equal to the stored one still counts
            // as changed and saves again.
            if (!pairs.ContainsKey(name) || pairs[name] != value)
            {
                pairs[name] = value;
                // Each change rewrites the whole file; save errors are ignored.
                Save();
            }
        }

        /// <summary>
        /// Checks if an annotation type has a specified property
        /// </summary>
        /// <param name="editorType"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        internal bool HasDefaultProperty(AnnotationEditorType editorType, string propertyName)
        {
            return Properties != null && Properties.ContainsKey(editorType) 
                && Properties[editorType].ContainsKey(propertyName);
        }

        /// <summary>
        /// Stores current instance path
        /// </summary>
        /// <param name="path"></param>
        public void StoreXamlFilePath(string path)
        {
            _xamlFilePath = path;
        }

        /// <summary>
        /// Retreives current instance path
        /// </summary>
        /// <returns></returns>
        public string GetXamlFilePath()
        {
            return _xamlFilePath;
        }
    }
}
