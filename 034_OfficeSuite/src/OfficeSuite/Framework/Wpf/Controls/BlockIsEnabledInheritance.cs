/*
 * Hosts content whose IsEnabled keeps its own value: the coerce callback registered here returns
 * the base value unchanged and replaces the framework's coercion, so a disabled ancestor does not
 * switch it off.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Framework.Wpf.Controls
{
    public class BlockIsEnabledInheritance : ContentControl
    {
        static BlockIsEnabledInheritance()
        {
            IsEnabledProperty.OverrideMetadata(
                typeof(BlockIsEnabledInheritance),
                new UIPropertyMetadata(true, OnIsEnabledPropertyChanged, OnIsEnabledPropertyCoerceValue));
        }

        /// <summary>
        /// The host is not a focus stop itself and draws no focus rectangle.
        /// </summary>
        public BlockIsEnabledInheritance()
        {
            Focusable = false;
            FocusVisualStyle = null;
        }

        private static object? OnIsEnabledPropertyCoerceValue(DependencyObject d, object baseValue)
        {
            return baseValue;
        }

        private static void OnIsEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
