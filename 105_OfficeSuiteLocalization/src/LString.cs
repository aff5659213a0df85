/*
 * Wraps a string for XAML together with required metadata, and the element content becomes Value.
 * UIType and Comment are dependency properties whose change callbacks reject NotSet or empty
 * values and record that each was set. The Value setter throws unless both flags are already set,
 * so in markup both must be assigned before the content. An implicit conversion lets an LString be
 * used where a string is expected and gives null for a null instance.
 */
using System;
using System.Windows;

namespace OfficeSuite.Localization
{
    [System.Windows.Markup.ContentProperty("Value")]
    public class LString : DependencyObject
    {
        #region Properties

        /// <summary>
        /// Set only by the change callbacks, so it stays false until UIType or Comment actually
        /// changes to an accepted value.
        /// </summary>
        private bool isTypeSet = false;
        private bool isCommentSet = false;
        private string value;
        public string Value
        {
            get
            {
                return value;
            }
            set
            {
                // The value is stored before the checks run, so it stays assigned even when the
                // setter throws.
                this.value = value;
                if (!isTypeSet)
                {
                    throw new System.ArgumentException("Must set UIType");
                }
                if (!isCommentSet)
                {
                    throw new System.ArgumentException("Must set Comment");
                }
            }
        }

        public UIType UIType
        {
            get { return (UIType)GetValue(UITypeProperty); }
            set { SetValue(UITypeProperty, value); }
        }
        public static readonly DependencyProperty UITypeProperty =
            DependencyProperty.Register("UIType", typeof(UIType), typeof(LString), new FrameworkPropertyMetadata(UIType.NotSet, OnUITypeChanged));

        public string Comment
        {
            get { return (string)GetValue(CommentProperty); }
            set { SetValue(CommentProperty, value); }
        }
        public static readonly DependencyProperty CommentProperty =
            DependencyProperty.Register("Comment", typeof(string), typeof(LString), new FrameworkPropertyMetadata(OnCommentChanged));

        public Module Module
        {
            get { return (Module)GetValue(ModuleProperty); }
            set { SetValue(ModuleProperty, value); }
        }
        public static readonly DependencyProperty ModuleProperty =
            DependencyProperty.Register("Module", typeof(Module), typeof(LString));

        public string JiraTask
        {
            get { return (string)GetValue(JiraTaskProperty); }
            set { SetValue(JiraTaskProperty, value); }
        }
        public static readonly DependencyProperty JiraTaskProperty =
            DependencyProperty.Register("JiraTask", typeof(string), typeof(LString));

        #endregion Properties

        #region Implicit Conversion Operator

        public static implicit operator string(
            LString lstr)
            => lstr?.Value;

        #endregion

        private static void OnUITypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            UIType uiType = (UIType)args.NewValue;
            // The callback runs only when the value changes, so the default NotSet never arrives
            // here unless another value was set first.
            if (uiType == UIType.NotSet)
            {
                throw new System.ArgumentException("Must set UIType for string");
            }

            LString lstr = d as LString;
            if (lstr != null)
            {
                lstr.isTypeSet = true;
            }
        }

        private static void OnCommentChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            string comment = (string)args.NewValue;
            // Both null and "" are rejected; the property is registered without a default, so its
            // initial value is null.
            if (comment == null || comment.Length == 0)
            {
                throw new System.ArgumentException("Must set Comment");
            }

            LString lstr = d as LString;
            if (lstr != null)
            {
                lstr.isCommentSet = true;
            }
        }
    }
}
