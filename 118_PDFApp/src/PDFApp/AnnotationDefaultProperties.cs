/*
 * Keeps default property values for each annotation editor in a two-level dictionary, keyed first
 * by AnnotationEditorType and then by property name. It persists that dictionary as a XAML file
 * through XamlSerializedFile. LoadFromFile returns either the deserialized object or a new empty
 * one that carries the path, and every later Save writes to that stored path. Editors read a value
 * with GetDefaultPropery, which falls back to a value the caller supplies. They write with
 * StoreDefaultProperty, which rewrites the whole file whenever a value changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Markup;
using MiraLor.ImageEditor;
using PDFApp.ViewModels;
using MiraLor;

namespace PDFApp
{
    /// <summary>
    /// This class hold default properties values for 
    /// Editors (InkEditor, TextEditor, etc)
    /// </summary>
    public class AnnotationDefaultProperties : IXamlSerializable
    {
        /// <summary>
        /// Target file for Save. XamlSerializedFile sets it after loading or when it creates an
        /// empty instance; it stays null for an instance built directly with the constructor.
        /// </summary>
        string _xamlFilePath;
        
        /// <summary>
        /// Content visibility makes XamlWriter write the dictionary's entries, so the defaults
        /// survive a save and load round trip.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public System.Collections.Generic.Dictionary<AnnotationEditorType, PropertyPairs> Properties
        {
            get;
            internal set;
        }
        
        /// <summary>
        /// Serializer end constructor uses this class.
        /// Do not use it in application ot it may break something;
        /// </summary>
        public AnnotationDefaultProperties()
        {
            // The new() constraint of XamlSerializedFile.LoadFromFile also needs this constructor,
            // which it uses to build an empty instance when the file is missing or unreadable.
            Properties = new System.Collections.Generic.Dictionary<AnnotationEditorType, PropertyPairs>();
        }
        
        public static AnnotationDefaultProperties LoadFromFile(string path)
        {
            return XamlSerializedFile.LoadFromFile<AnnotationDefaultProperties>(path);
        }
        
        public void Save()
        {
            try
            {
                // Any exception from writing is discarded, so callers such as StoreDefaultProperty
                // never see a failed save.
                XamlSerializedFile.Save<AnnotationDefaultProperties>(this);
            }
            catch (System.Exception )
            {
            }
        }
        
        internal T GetDefaultPropery<T>(AnnotationEditorType editorType, string propertyName, T defaultValue)
        {
            if (Properties == null)// could happen as a result of deserializing object and assigning an empty string inside
            {
                return defaultValue;
            }
            
            // Reading an editor type that has no entry still adds an empty PropertyPairs for it.
            // Nothing is saved here.
            if (!Properties.ContainsKey(editorType))
            {
                Properties.Add(editorType, new PropertyPairs());
            }

            object val = null;
            // The cast needs the stored object to be a T, and for a value type exactly that boxed
            // type: a stored int read as double throws.
            if (Properties[editorType].TryGetValue(propertyName, out val))
                return (T) val;

            return defaultValue;
        }
        
        internal void StoreDefaultProperty(AnnotationEditorType editorType, string name, object value)
        {
            // Null values are ignored, so this method cannot clear a property and any earlier
            // value stays.
            if (value == null)
            {
                return;
            }
            PropertyPairs pairs;
            if (Properties == null)
            {
                Properties = new System.Collections.Generic.Dictionary<AnnotationEditorType, PropertyPairs>();
            }
            if (!Properties.TryGetValue(editorType, out pairs))
            {
                pairs = new PropertyPairs();
                Properties[editorType] = pairs;
            }
            // Save runs only when the name is new or the stored value differs, and it writes the
            // whole file each time.
            if (!pairs.ContainsKey(name) || pairs[name] != value)
            {
                pairs[name] = value;
                Save();
            }
        }
        
        internal bool HasDefaultProperty(AnnotationEditorType editorType, string propertyName)
        {
            // Unlike GetDefaultPropery, this check never adds an empty entry for the editor type.
            return Properties != null && Properties.ContainsKey(editorType) && Properties[editorType].ContainsKey(propertyName);
        }
        
        /// <summary>
        /// XamlSerializedFile calls this after loading or creating an instance, and its Save reads
        /// the path back through GetXamlFilePath.
        /// </summary>
        public void StoreXamlFilePath(string path)
        {
            _xamlFilePath = path;
        }
        
        public string GetXamlFilePath()
        {
            return _xamlFilePath;
        }
    }
}
