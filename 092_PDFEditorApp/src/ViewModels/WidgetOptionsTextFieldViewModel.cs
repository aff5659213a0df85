/*
 * Mirrors the text-field flags of a WidgetEditView as bindable options and writes each user change
 * straight back to the view, followed by SaveChanges. Every option has a stored choice and an
 * enabled flag. The public getters return the choice only while it is enabled, and RefreshEnabled
 * recomputes the enabled flags after each flag change so that incompatible options exclude each
 * other. The view's single MaxLength value holds either the plain character limit or the comb cell
 * count, and IsComb decides which one owns it, so the limit and comb setters hand MaxLength
 * between them. Init must run first to load the fields and compute the enabled flags.
 */
using System.Collections.Generic;

using PDF;
using PDF.Controls.Annotations;

namespace PDFEditorApp.ViewModels
{
    public class WidgetOptionsTextFieldViewModel : WidgetOptionsBase
    {
        #region Fields

        /// <summary>
        /// Stored user choices. A disabled option keeps its choice here but reads as false through
        /// its property.
        /// </summary>
        private TextFieldAlignment alignment;
        private string defaultValue;
        private bool isMultiLine;
        private bool isScrollLongText;
        private bool isLimitCharacters;
        private bool isCombCharacters;
        private bool isPassword;
        private bool isRichText;

        /// <summary>
        /// Enabled flags, rebuilt by RefreshEnabled from the current choices.
        /// </summary>
        private bool isPasswordEnabled;
        private bool isMultilineEnabled;
        private bool isScrollEnabled;
        private bool isCombEnabled;
        private bool isRichTextEnabled;
        private bool isLimitCharactersEnabled;

        /// <summary>
        /// Last entered counts for the two uses of MaxLength; only the active one is written to the
        /// view.
        /// </summary>
        private int limitCharacters;
        private int combCharacters;

        #endregion
        #region Constructor

        public WidgetOptionsTextFieldViewModel(WidgetEditView widgetEditView) : base(widgetEditView)
        {
        }

        #endregion

        
        #region Methods

        /// <summary>
        /// Loads the backing fields directly, bypassing the setters, so nothing is written back or
        /// saved while the options open.
        /// </summary>
        public override void Init()
        {
            isMultiLine = widgetEditView.IsMultiline;

            // MaxLength is the cell count when IsComb is set, and a character limit otherwise,
            // with 0 meaning no limit. Example: IsComb with MaxLength 5 gives combCharacters 5,
            // while a plain MaxLength of 10 gives limitCharacters 10 with the limit checked.
            if (widgetEditView.IsComb)
            {
                combCharacters = widgetEditView.MaxLength;
                isCombCharacters = true;
            }
            else
            {
                if (widgetEditView.MaxLength > 0)
                {
                    limitCharacters = widgetEditView.MaxLength;
                    isLimitCharacters = true;
                }
                else
                {
                    isLimitCharacters = false; 
                }
            }

            isPassword = widgetEditView.IsPassword;
            // The view stores the inverse flag, DoNotScroll, so it is negated here and in the
            // setter.
            isScrollLongText = !widgetEditView.DoNotScroll;
            isRichText = widgetEditView.IsRichText;
            // The view keeps alignment as an int, so it is cast here and cast back in the
            // Alignment setter.
            alignment = (TextFieldAlignment)widgetEditView.TextAlignment;
            defaultValue = widgetEditView.DefaultValue;

            RefreshEnabled();
        }

        #endregion
        #region Properties
        
        public IEnumerable<TextFieldAlignment> AlignmentOptions => new[] { TextFieldAlignment.Left, TextFieldAlignment.Center, TextFieldAlignment.Right };
        
        public TextFieldAlignment Alignment
        {
            get => alignment;
            set
            {
                if (SetProperty(ref alignment, value)) 
                {
                    widgetEditView.TextAlignment = (int)value;
                    SaveChanges();
                }
            }
        }

        public string DefaultValue
        {
            get => defaultValue;
            set
            {
                if (SetProperty(ref defaultValue, value)) 
                {
                    widgetEditView.DefaultValue = value;
                    SaveChanges();
                }
            }
        }

        public bool IsMultiLine
        {
            // Reads false while disabled, which is what RefreshEnabled relies on when it checks
            // this option.
            get => isMultiLine && IsMultilineEnabled;
            set
            {
                if (SetProperty(ref isMultiLine, value)) 
                {
                    widgetEditView.IsMultiline = value;
                    // Multiline excludes the comb layout. Turning the comb off through its setter
                    // clears IsComb and MaxLength in the view before this change is saved.
                    if (IsCombCharacters)
                    {
                        IsCombCharacters = false;
                    }
                    SaveChanges();
                    RefreshEnabled();
                }
            }
        }

        public bool IsPassword
        {
            get => isPassword && IsPasswordEnabled;
            set
            {
                if (SetProperty(ref isPassword, value))
                {
                    widgetEditView.IsPassword = value;
                    SaveChanges();
                    RefreshEnabled();
                }
            }
        }

        public bool IsRichText
        {
            get => isRichText && IsRichTextEnabled;
            set
            {
                if (SetProperty(ref isRichText, value)) 
                {
                    widgetEditView.IsRichText = value;
                    SaveChanges();
                    RefreshEnabled();
                }
            }
        }

        public bool IsScrollLongText
        {
            get => isScrollLongText && IsScrollEnabled;
            set
            {
                if (SetProperty(ref isScrollLongText, value)) 
                {
                    widgetEditView.DoNotScroll = !value;
                    SaveChanges();
                    RefreshEnabled();
                }
            }
        }

        public bool IsLimitCharacters
        {
            get => isLimitCharacters && IsLimitCharactersEnabled;
            set
            {
                // Saves only when the view actually changes. Switching off matters only if a limit
                // is stored (MaxLength > 0). Switching on matters only if the comb owns MaxLength
                // or no limit is stored.
                bool save;
                if (!value)
                {
                    save = widgetEditView.MaxLength > 0;
                }
                else
                {
                    save = widgetEditView.IsComb || widgetEditView.MaxLength == 0;
                }

                if (save)
                {
                    // Example: with IsComb set and MaxLength 5, turning the limit on with
                    // LimitCharacters 20 writes MaxLength 20 and clears IsComb.
                    if (value)
                    {
                        widgetEditView.MaxLength = LimitCharacters;
                        widgetEditView.IsComb = false;
                    }
                    else 
                    {
                        widgetEditView.MaxLength = 0;
                    }

                    SaveChanges();
                }

                // The local choice and the enabled flags are updated even when nothing was saved.
                SetProperty(ref isLimitCharacters, value);
                RefreshEnabled();
            }
        }

        public bool IsCombCharacters
        {
            get => isCombCharacters && IsCombEnabled;
            set
            {
                if (SetProperty(ref isCombCharacters, value)) 
                {
                    // The comb takes MaxLength from CombCharacters. Switching it off writes
                    // MaxLength 0, so no plain limit remains either.
                    if (value)
                    {
                        widgetEditView.IsComb = true;
                        widgetEditView.MaxLength = CombCharacters;
                    }
                    else
                    {
                        widgetEditView.MaxLength = 0;
                        widgetEditView.IsComb = false;
                    }

                    SaveChanges();
                    RefreshEnabled();
                }
            }
        }

        /// <summary>
        /// Writes MaxLength only while the plain limit owns it, so editing the number alone imposes
        /// no limit in the view.
        /// </summary>
        public int LimitCharacters
        {
            get => limitCharacters;
            set
            {
                if (SetProperty(ref limitCharacters, value) && isLimitCharacters && !widgetEditView.IsComb) 
                {
                    widgetEditView.MaxLength = value;
                    SaveChanges();
                }
            }
        }

        public int CombCharacters
        {
            get => combCharacters;
            set
            {
                // Writes only while the comb is chosen here and active in the view, so a count
                // typed beforehand changes nothing until the comb is turned on.
                if (SetProperty(ref combCharacters, value) && isCombCharacters && widgetEditView.IsComb) 
                {
                    widgetEditView.MaxLength = value;
                    SaveChanges();
                }
            }
        }

        /// <summary>
        /// Enabled flags are written by RefreshEnabled. Because SetProperty is used, a notification
        /// is only raised when the value really changes.
        /// </summary>
        public bool IsPasswordEnabled
        {
            get => isPasswordEnabled;
            set
            {
                SetProperty(ref isPasswordEnabled, value);
            }
        }

        public bool IsMultilineEnabled
        {
            get => isMultilineEnabled;
            set
            {
                SetProperty(ref isMultilineEnabled, value);
            }
        }

        public bool IsScrollEnabled
        {
            get => isScrollEnabled;
            set
            {
                SetProperty(ref isScrollEnabled, value);
            }
        }

        public bool IsCombEnabled
        {
            get => isCombEnabled;
            set
            {
                SetProperty(ref isCombEnabled, value);
            }
        }
        
        public bool IsRichTextEnabled
        {
            get => isRichTextEnabled;
            set
            {
                SetProperty(ref isRichTextEnabled, value);
            }
        }

        public bool IsLimitCharactersEnabled
        {
            get => isLimitCharactersEnabled;
            set
            {
                SetProperty(ref isLimitCharactersEnabled, value);
            }
        }

        #endregion


        #region Methods

        /// <summary>
        /// Starts with every option enabled, then applies the exclusion rules in order. Each check
        /// reads a getter that already includes the enabled flags set by earlier rules, so earlier
        /// rules win over later ones.
        /// </summary>
        private void RefreshEnabled()
        {
            IsMultilineEnabled = true;
            IsRichTextEnabled = true;
            IsCombEnabled = true;
            IsPasswordEnabled = true;
            IsLimitCharactersEnabled = true;
            IsScrollEnabled = true;

            // Example: with password and multiline both stored as true, this rule disables
            // multiline. The next check then reads IsMultiLine as false, so password stays
            // enabled.
            if (IsPassword) // if Password is selected, other options should be disabled
            {
                IsMultilineEnabled = false;
                IsRichTextEnabled = false;
                IsCombEnabled = false;
            }

            if (IsMultiLine || IsRichText) //  if Multiline or Rich text is selected, Use Password should be disabled
            {
                IsPasswordEnabled = false;
                IsCombEnabled = false;
            }

            // Example: with comb and scroll both stored, comb is disabled here. IsCombCharacters
            // then reads false, and the last rule is skipped.
            if (IsScrollLongText || IsLimitCharacters)
            {
                IsCombEnabled = false;
            }

            // An active comb excludes every other layout option, including the plain character
            // limit.
            if (IsCombCharacters)
            {
                IsLimitCharactersEnabled = false;
                IsPasswordEnabled = false;
                IsMultilineEnabled = false;
                IsScrollEnabled = false;
                IsRichTextEnabled = false;
            }
        }

        #endregion
    }
}
