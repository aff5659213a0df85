using System;
using System.Windows;
using System.Windows.Markup;
using OfficeSuite.Localization;

namespace MiraLor
{
    /// <summary>
    /// A markup extension that can be specified in XAML when binding localized
    /// strings to WPF and Silverlight style properties. This class is required
    /// as the standard XAML StaticResource markup extension does not make it
    /// convenient to strongly type the type of the resultant object when
    /// referencing localized string resources. This extension can be specified
    /// in XAML like this:
    ///
    /// <Button Content="{ObdeTix:StringResource MyStringResource}" />
    ///
    /// Where MyStringResource is the resource key of the loaded string.
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class StringResource : MarkupExtension
    {
        /// <summary>
        /// Stores the resource key for the string to retrieve from the resources.
        /// and return.
        /// </summary>
        private object resourceKey;

        /// <summary>
        /// Initializes a new instance of a StringResource markup extension.
        /// </summary>
        public StringResource()
        {
        }

        /// <summary>
        /// Initializes a new instance of a StringResource markup extension with
        /// a specified resource key for the string to retrieve.
        /// </summary>
        public StringResource(object resourceKey)
        {
            // A null key is rejected here so ProvideValue never looks up a null key when the
            // extension is built with the positional argument.
            this.resourceKey = resourceKey ?? throw new ArgumentNullException(nameof(resourceKey));
        }

        /// <summary>
        /// Gets or sets the key of the resource to retrieve from the
        /// application resources.
        /// </summary>
        [ConstructorArgument("resourceKey")] // Allows the markup extension to specify the resourceKey on its own, being the first parameter of its constructor.
        public object ResourceKey
        {
            get
            {
                return resourceKey;
            }
            set
            {
                // Null is refused so the key can only ever be unset, never explicitly cleared to
                // null.
                if (value is null)
                    throw new ArgumentNullException(nameof(value));
                resourceKey = value;
            }
        }

        /// <summary>
        /// Removes access key markers (typically used for buttons etc.) by
        /// stripping out all underscore occurrences from the original
        /// string.
        /// </summary>
        public bool IgnoreAccessKeys { get; set; }

        /// <summary>
        /// Appends an ellipsis (typically used for buttons etc.) to the end
        /// of the original string.
        /// </summary>
        public bool EndsWithEllipsis { get; set; }

        /// <summary>
        /// Returns the object that should be set on the property where this
        /// markup extension is applied.
        /// </summary>
        /// <param name ="serviceProvider">A service provider that can be queried
        /// to retrieve the target object and property.</param>
        /// <returns>The object to return for the resource.</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Only reachable when the parameterless constructor was used and ResourceKey was never
            // set in XAML.
            if (ResourceKey is null)
            {
                throw new InvalidOperationException("No resource key.");
            }

            // Looked up on the application resources only, not on the target element's resource
            // scope, so keys must be merged at application level.
            object resource = Application.Current.Resources[ResourceKey];
            string returned = null;
            if (resource is LString)
            {
                // LString is checked before string and converted through its explicit string
                // conversion rather than ToString.
                returned = (string)(resource as LString);
            }
            else if (resource is string)
            {
                returned = resource as string;
            }
            else
            {
                // A missing key yields null here, in which case the key itself is shown so the
                // view still loads.
                returned = resource?.ToString() ?? ResourceKey.ToString();
            }

            // Removes every underscore, not only the first access-key marker, so "Save_As_"
            // becomes "SaveAs".
            returned = IgnoreAccessKeys ? returned.Replace("_", string.Empty) : returned;
            // Applied after stripping, so an ellipsis is three plain periods and never loses
            // characters to the underscore removal.
            returned = EndsWithEllipsis ? returned + "..." : returned;
            return returned;
        }
    }
}
