/*
 * Loads and saves objects as XAML files and stores each file's path inside the object through
 * IXamlSerializable. LoadFromFile first reads the file as it is. If that fails, it rewrites
 * references to the PDFApp assembly with the running assembly's name, loads the result from memory
 * and saves it back so the next load works directly. A missing or unreadable file yields a new
 * empty object that still carries the path, so a later Save creates or overwrites the file there.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Markup;
using System.Xml.Linq;

namespace PDFApp
{
    public class XamlSerializedFile
    {
        public static T LoadFromFile<T>(string path, bool throwOnLoadingError = false) where T : IXamlSerializable, new()
        {
            if (File.Exists(path))
            {
                T obj;
                Exception lastException = null;

                if (TryLoadFromFile<T>(path, out obj, out lastException))
                {
                    return obj;
                }

                // lastException is overwritten here, so when both attempts fail only this second
                // attempt's exception can be thrown.
                if (TryLoadFromOldAssemblyNames<T>(path, out obj, out lastException))
                {
                    //resave object with the new namespace
                    try
                    {
                        // A failed save is ignored: the loaded object is still returned, and the
                        // rewrite simply runs again on the next load.
                        Save(obj);
                    }
                    catch (Exception)
                    {
                    }

                    return obj;
                }

                // Without throwOnLoadingError, an unreadable file quietly yields a new empty
                // object, and the next Save replaces the file with it.
                if (throwOnLoadingError)
                {
                    if (lastException != null)
                    {
                        throw lastException;
                    }
                }
            }

            T result = new T();
            result.StoreXamlFilePath(path);
            return result;
        }

        public static void Save<T>(T data) where T : IXamlSerializable
        {
            // File.Create replaces any existing content, and it throws if no path was stored.
            using (var stream = File.Create(data.GetXamlFilePath()))
            {
                XamlWriter.Save(data, stream);
            }
        }

        private const String oldAssemblyName = "PDFApp";

        private static T LoadFromStream<T>(Stream stream, String originalPath) where T : IXamlSerializable
        {
            T result = (T)XamlReader.Load(stream);
            // Stores the original file path because the rewritten copy is loaded from a memory
            // stream.
            result.StoreXamlFilePath(originalPath);
            return result;
        }

        private static Boolean TryLoadFromFile<T>(String path, out T obj, out Exception lastException) where T : IXamlSerializable
        {
            obj = default(T);
            lastException = null;

            try
            {
                using (var stream = File.OpenRead(path))
                {
                    obj = LoadFromStream<T>(stream, path);
                    return true;
                }
            }
            catch (Exception ex)
            {
                lastException = ex;
                return false;
            }
        }

        private static void ReplaceNamespaceRecursive(XElement root, String searchString, String replaceString)
        {
            // Selects every element below root whose namespace contains the old reference, and
            // rebuilds each name with the replaced namespace and the same local name.
            var descendantsWithMatchingNamespace = root.Descendants().Where(x => x.Name.Namespace.NamespaceName.Contains(searchString));
            foreach (var element in descendantsWithMatchingNamespace)
            {
                // change namespace
                var xmlns = element.Name.NamespaceName.Replace(searchString, replaceString);
                XNamespace ns = xmlns;
                element.Name = ns + element.Name.LocalName;
                // go recursively
                ReplaceNamespaceRecursive(element, searchString, replaceString);
            }
        }

        private static Boolean TryLoadFromOldAssemblyNames<T>(String path, out T obj, out Exception lastException) where T : IXamlSerializable
        {
            obj = default(T);
            lastException = null;
            Boolean result = false;

            try
            {
                XDocument loadedDocument;
                // Example: an xmlns such as clr-namespace:X;assembly=PDFApp becomes
                // clr-namespace:X;assembly= followed by the executing assembly's name.
                const String assemblyFormat = "assembly={0}";
                using (var stream = File.OpenRead(path))
                {
                    loadedDocument = XDocument.Load(stream);
                    // replace namespaces
                    String oldAssemblyNamespace = String.Format(assemblyFormat, oldAssemblyName);
                    String newAssemblyNamespace = String.Format(assemblyFormat, Assembly.GetExecutingAssembly().GetName().Name);
                    String defaultNamespace = loadedDocument.Root.GetDefaultNamespace().NamespaceName;
                    // The root element's own name and default namespace change only when that
                    // default namespace contains the old reference.
                    if (defaultNamespace.Contains(oldAssemblyNamespace))
                    {
                        // replace main namespace
                        var xmlns = defaultNamespace.Replace(oldAssemblyNamespace, newAssemblyNamespace);
                        XNamespace ns = xmlns;
                        loadedDocument.Root.Name = ns + loadedDocument.Root.Name.LocalName;
                        loadedDocument.Root.SetAttributeValue("xmlns", ns);

                        // replace other namespaces nested in the root
                        ReplaceNamespaceRecursive(loadedDocument.Root, oldAssemblyNamespace, newAssemblyNamespace);
                    }
                    // replace all other root attributes.
                    foreach (var attribute in loadedDocument.Root.Attributes())
                    {
                        // Prefixed xmlns declarations are root attributes, so their values are
                        // rewritten here even when the default namespace did not match.
                        if (attribute.Value.Contains(oldAssemblyNamespace))
                        {
                            String attributeValue = attribute.Value.Replace(oldAssemblyNamespace, newAssemblyNamespace);
                            loadedDocument.Root.SetAttributeValue(attribute.Name, attributeValue);
                        }
                    }
                }

                // The rewritten document is loaded from memory, so the file on disk is unchanged
                // until LoadFromFile saves the result.
                var memoryStream = new MemoryStream();
                loadedDocument.Save(memoryStream);
                memoryStream.Position = 0;

                obj = LoadFromStream<T>(memoryStream, path);
                result = true;
            }
            catch (Exception ex)
            {
                lastException = ex;
                result = false;
            }

            return result;
        }
    }
}
