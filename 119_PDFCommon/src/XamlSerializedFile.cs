/*
 * Loads and saves IXamlSerializable objects as XAML files, storing each object's source path on it
 * so Save writes back to the same file. LoadFromFile first parses the file directly. If that
 * fails, it reads the file as XML and replaces the assembly name in oldAssemblyName with the
 * running assembly's name in namespaces and root attribute values. It then parses that copy and
 * tries to resave it. A missing file, or two failed parses without throwOnLoadingError, yields a
 * new default instance bound to the path.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Xml.Linq;

namespace PDFCommon
{
    /// <summary>
    /// Serialize classes data to and from xaml files
    /// </summary>
    public class XamlSerializedFile
    {
        /// <summary>
        /// Searched for as assembly=PDFCommon inside namespace strings and attribute values, and
        /// replaced with the executing assembly's name.
        /// </summary>
        private const string oldAssemblyName = "PDFCommon";

        #region Private methods
        #region LoadFromFile
        #region Load from current assemly
        /// <summary>
        /// The cast throws when the root element is not a T, and callers catch that as a failed
        /// load. The stored path is where Save later writes.
        /// </summary>
        private static T LoadFromStream<T>(Stream stream, string originalPath) where T: IXamlSerializable
        {
            T stampDefault = (T)XamlReader.Load(stream);
            stampDefault.StoreXamlFilePath(originalPath);
            return stampDefault;
        }

        /// <summary>
        /// Turns any exception into false plus that exception.
        /// </summary>
        private static bool TryLoadFromFile<T>(string path, out T obj, out Exception lastException) where T : IXamlSerializable
        {
            obj = default(T);
            lastException = null;

            try
            {
                using (Stream xamlFileStream = File.OpenRead(path))
                {
                    obj = LoadFromStream<T>(xamlFileStream, path);
                    return true;
                }
            }
            catch (Exception e)
            {
                lastException = e;
                return false;
            }
        }
        #endregion Current assembly

        #region Load from old assembly name
        /// <summary>
        /// Renames each descendant whose namespace contains the search text, swapping that text and
        /// keeping the local name; attributes are left to the caller.
        /// </summary>
        private static void ReplaceNamespaceRecursive(XElement root, string searchString, string replaceString)
        {
            // Find all the namespaces associated with the element and replace the accordingly
            foreach (var element in root.Descendants().Where(x => x.Name.Namespace.NamespaceName.Contains(searchString)))
            {
                XNamespace newNamespace = element.Name.NamespaceName.Replace(searchString, replaceString);
                element.Name = newNamespace + element.Name.LocalName;

                //go deeper recursively
                ReplaceNamespaceRecursive(element, searchString, replaceString);
            }
        }

        private static bool TryLoadFromOldAssemblyNames<T>(string path, out T obj, out Exception lastException) where T : IXamlSerializable
        {
            obj = default(T);
            lastException = null;

            bool loadOk = false;
            XDocument xDoc;

            try
            {
                using (Stream xamlFileStream = File.OpenRead(path))
                {
                    xDoc = XDocument.Load(xamlFileStream);
                    // Example: clr-namespace:X;assembly=PDFCommon becomes
                    // clr-namespace:X;assembly= followed by the running assembly's name.
                    string oldAssemblyNameValue = string.Format("assembly={0}", oldAssemblyName);
                    string currentAssemblyNameValue = string.Format("assembly={0}", System.Reflection.Assembly.GetExecutingAssembly().GetName().Name);

                    string defaultNamespace = xDoc.Root.GetDefaultNamespace().NamespaceName;

                    //replace namespaces
                    if (defaultNamespace.Contains(oldAssemblyNameValue))
                    {
                        // The root's default namespace is rewritten in its name and its xmlns
                        // declaration, then matching descendant elements are renamed.
                        XNamespace newNamespace = defaultNamespace.Replace(oldAssemblyNameValue, currentAssemblyNameValue);
                        xDoc.Root.Name = newNamespace + xDoc.Root.Name.LocalName;

                        //replace the element as well
                        xDoc.Root.SetAttributeValue("xmlns", newNamespace);
                        ReplaceNamespaceRecursive(xDoc.Root, oldAssemblyNameValue, currentAssemblyNameValue);
                    }

                    //replace the values
                    foreach (var xAttribute in xDoc.Root.Attributes())
                    {
                        // Only the root's attributes are checked here; attributes on descendants
                        // keep their values.
                        if (xAttribute.Value.Contains(oldAssemblyNameValue))
                        {
                            string newValue = xAttribute.Value.Replace(oldAssemblyNameValue, currentAssemblyNameValue);
                            xDoc.Root.SetAttributeValue(xAttribute.Name, newValue);
                        }
                    }
                }

                // The file is closed by this point. The edited document is parsed from memory,
                // rewound to the start, and tagged with the original path, so a resave overwrites
                // that file.
                var memStream = new MemoryStream();
                xDoc.Save(memStream);
                memStream.Position = 0;

                obj = LoadFromStream<T>(memStream, path);
                loadOk = true;
            }
            catch (Exception e)
            {
                lastException = e;
                loadOk = false;
            }

            return loadOk;
        }
        #endregion Old assembly
        #endregion LoadFromFile
        #endregion

        #region Public methods
        /// <summary>
        /// Load data from a xaml serialized class
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path">Path to xaml file</param>
        /// <returns>Loaded instance</returns>
        public static T LoadFromFile<T>(string path, bool throwOnLoadingError = false) where T : IXamlSerializable, new()
        {
            T result;
            if (File.Exists(path))
            {
                Exception lastException = null;
                T obj;
                // The second attempt overwrites lastException, so a thrown error comes from the
                // namespace-rewriting attempt.
                if (TryLoadFromFile(path, out obj, out lastException))
                {
                    return obj;
                }
                else if (TryLoadFromOldAssemblyNames(path, out obj, out lastException))
                {
                    //resave file. It doesn't matter if resaving is not possible
                    try
                    {
                        // Writes the loaded object with XamlWriter to the same path, replacing the
                        // file whose namespaces needed rewriting.
                        Save(obj);
                    }
                    catch (Exception)
                    {
                    }
                    return obj;
                }
                else if (throwOnLoadingError && lastException != null)
                {
                    throw lastException;
                }
            }

            //create a new default instance
            result = new T();
            result.StoreXamlFilePath(path);
            return result;
        }
        /// <summary>
        /// Save specified class data to file.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        public static void Save<T>(T data) where T: IXamlSerializable
        {
            //overwrite the file
            using (Stream fileStream = File.Create(data.GetXamlFilePath()))
            {
                // File.Create creates the file or empties an existing one before XamlWriter writes
                // the object.
                XamlWriter.Save(data, fileStream);
            }
        }
        #endregion
    }
}
