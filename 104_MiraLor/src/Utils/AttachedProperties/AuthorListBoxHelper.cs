/*
 * Declares an attached double property that any dependency object can carry, with static Get and
 * Set helpers that read and write it through that object's dependency property store.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Utils.AttachedProperties
{
    public class AuthorListBoxHelper
    {
        #region AuthorTextBlockMaxWidth

        /// <summary>
        /// Registered without metadata, so an element that never sets it reads the double default
        /// of 0.0.
        /// </summary>
        public static readonly DependencyProperty AuthorTextBlockMaxWidthProperty = DependencyProperty.RegisterAttached(
            "AuthorTextBlockMaxWidth", typeof(double), typeof(AuthorListBoxHelper));

        public static double GetAuthorTextBlockMaxWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(AuthorTextBlockMaxWidthProperty);
        }

        public static void SetAuthorTextBlockMaxWidth(DependencyObject obj, double value)
        {
            obj.SetValue(AuthorTextBlockMaxWidthProperty, value);
        }

        #endregion
    }
}
