/*
 * Copies WPF dependency-property metadata and adjusts it fluently. Clone builds a new instance of
 * the most specific of the three standard metadata types the input matches. It then copies
 * settings through a chain of helpers, where each level copies its own members and hands off to
 * the level below. The With overloads overwrite one setting on the given instance and return that
 * same instance so calls can be chained, as in metadata.Clone().With(0).With(callback). A null
 * input passes through every method as null.
 */
using System.Windows;

// NOTE: The whole class is "internal", do not change the visibility of any of the components or class itself.

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    internal static class PropertyMetadataExtensions
    {
        /// <summary>
        /// Base level of the copy chain, holding the default value and both callbacks that every
        /// metadata type shares.
        /// </summary>
        private static void CopyPropertyMetadataProps(PropertyMetadata source, PropertyMetadata destination)
        {
            destination.CoerceValueCallback = source.CoerceValueCallback;
            destination.DefaultValue = source.DefaultValue;
            destination.PropertyChangedCallback = source.PropertyChangedCallback;
        }

        /// <summary>
        /// Copies the UI-level animation flag, then delegates to the base copy so the destination
        /// also gets the inherited settings.
        /// </summary>
        private static void CopyUIPropertyMetadataProps(UIPropertyMetadata source, UIPropertyMetadata destination)
        {
            destination.IsAnimationProhibited = source.IsAnimationProhibited;
            CopyPropertyMetadataProps(source, destination);
        }

        /// <summary>
        /// Copies each framework-level layout, rendering, binding and inheritance flag, then
        /// delegates down the chain to the UI and base levels.
        /// </summary>
        private static void CopyFrameworkPropertyMetadataProps(FrameworkPropertyMetadata source, FrameworkPropertyMetadata destination)
        {
            destination.Journal = source.Journal;
            destination.DefaultUpdateSourceTrigger = source.DefaultUpdateSourceTrigger;
            destination.BindsTwoWayByDefault = source.BindsTwoWayByDefault;
            destination.IsNotDataBindable = source.IsNotDataBindable;
            destination.OverridesInheritanceBehavior = source.OverridesInheritanceBehavior;
            destination.Inherits = source.Inherits;
            destination.AffectsParentArrange = source.AffectsParentArrange;
            destination.AffectsParentMeasure = source.AffectsParentMeasure;
            destination.AffectsArrange = source.AffectsArrange;
            destination.AffectsMeasure = source.AffectsMeasure;
            destination.SubPropertiesDoNotAffectRender = source.SubPropertiesDoNotAffectRender;
            destination.AffectsRender = source.AffectsRender;
            CopyUIPropertyMetadataProps(source, destination);
        }

        public static PropertyMetadata Clone(this PropertyMetadata propertyMetadata)
        {
            PropertyMetadata clientPropertyMetadata = null;

            // FrameworkPropertyMetadata is tested before UIPropertyMetadata because it derives
            // from it; with the tests swapped, framework metadata would be cloned as UI metadata
            // and lose its flags. A null input matches no branch and returns null.
            if (propertyMetadata is FrameworkPropertyMetadata)
            {
                clientPropertyMetadata = new FrameworkPropertyMetadata();
                CopyFrameworkPropertyMetadataProps(propertyMetadata as FrameworkPropertyMetadata, clientPropertyMetadata as FrameworkPropertyMetadata);
            }
            else if (propertyMetadata is UIPropertyMetadata)
            {
                clientPropertyMetadata = new UIPropertyMetadata();
                CopyUIPropertyMetadataProps(propertyMetadata as UIPropertyMetadata, clientPropertyMetadata as UIPropertyMetadata);
            }
            else if (propertyMetadata != null)
            {
                clientPropertyMetadata = new PropertyMetadata();
                CopyPropertyMetadataProps(propertyMetadata, clientPropertyMetadata);
            }

            return clientPropertyMetadata;
        }

        /// <summary>
        /// Sets the value on the instance itself rather than on a copy. WPF seals metadata once it
        /// is in use, and its setters then throw, so this belongs on a fresh or cloned instance.
        /// </summary>
        public static PropertyMetadata With(this PropertyMetadata propertyMetadata, object defaultValue)
        {
            if (propertyMetadata != null)
            {
                propertyMetadata.DefaultValue = defaultValue;
            }

            return propertyMetadata;
        }

        /// <summary>
        /// Uses the same in-place pattern as the default-value overload, replacing only the coerce
        /// callback.
        /// </summary>
        public static PropertyMetadata With(this PropertyMetadata propertyMetadata, CoerceValueCallback coerceValueCallback)
        {
            if (propertyMetadata != null)
            {
                propertyMetadata.CoerceValueCallback = coerceValueCallback;
            }

            return propertyMetadata;
        }

        /// <summary>
        /// Uses the same in-place pattern, replacing only the property-changed callback.
        /// </summary>
        public static PropertyMetadata With(this PropertyMetadata propertyMetadata, PropertyChangedCallback propertyChangedCallback)
        {
            if (propertyMetadata != null)
            {
                propertyMetadata.PropertyChangedCallback = propertyChangedCallback;
            }

            return propertyMetadata;
        }
    }
}
