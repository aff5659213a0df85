/*
 * A view model for a single comment. It holds the comment's author, text, id and timestamp, and
 * routes start-edit, submit, discard and delete actions to the owning ThreadedCommentsViewModel.
 * Editing state is not stored here: IsEditing and IsEditingCurrentThread compare this comment's id
 * and its parent's id with the ids the owner tracks, and the owner calls NotifyIsEditingChanged
 * when those ids change. InitialText is the snapshot taken when an edit starts; IsChanged compares
 * it with the live Text, and DiscardEdit restores it. Comments less than one day old subscribe to
 * the owner's per-minute UpdateCommentTime event so their displayed date is raised again.
 */
using QuareFen.Localization.Resources;
using QuareFen.Wpf.Controls;
using OfficeSuite.Wpf.Controls.Comments.BaseClasses;
using Prism.Mvvm;
using System;
using System.Globalization;
using System.Windows.Input;

namespace OfficeSuite.Wpf.Controls.Comments.BaseClasses
{
    public class CommentViewModel : MiraLor.ViewModelBase
    {
        private int id;
        private string text;
        private DateTime dateTime;

        private MiraLor.Commands.PremiumFeatureCommand deleteCommentCommand;
        private ICommand startEditCommentCommand;
        private MiraLor.DelegateCommand submitCommentEditCommand;
        private MiraLor.DelegateCommand discardCommentEditCommand;

        /// <summary>
        /// One day. It decides whether a comment subscribes to periodic date refreshes, and in the
        /// relative formatter it is the age past which a date is shown instead of hours.
        /// </summary>
        private TimeSpan commentTooOldToUpdate = TimeSpan.FromDays(1);
        /// <summary>
        /// Filled lazily from the current culture on first display, then reused by this instance.
        /// </summary>
        private string displayDatePattern = string.Empty;

        /// <summary>
        /// ThreadedCommentsVM is assigned first because the DateTime setter subscribes to its
        /// event. Parent is also set before DateTime.
        /// </summary>
        public CommentViewModel(ThreadedCommentsViewModel threadedCommentsViewModel, string author, string text, int id, DateTime dateTime, CommentThreadViewModel parent)
        {
            ThreadedCommentsVM = threadedCommentsViewModel;

            Author = author;
            Text = text;
            InitialText = text;
            Id = id;
            Parent = parent;
            DateTime = dateTime;

            // Raises the editing flags once, so bindings match whatever id the owner is already
            // editing.
            NotifyIsEditingChanged();
        }

        public ThreadedCommentsViewModel ThreadedCommentsVM { get; protected set; }

        public string Author { get; protected set; }

        public string InitialText { get; protected set; }

        public int Id
        {
            get => id;
            // AutomationId is derived from Id, so its change is raised along with it.
            private set => this.SetProperty(ref this.id, value, () =>
            {
                NotifyPropertyChanged(nameof(AutomationId));
            });
        }

        /// <summary>
        /// For a reply, this is the id of the thread it belongs to.
        /// </summary>
        public virtual int ThreadId => Parent.Id;

        public string Text
        {
            get
            {
                return this.text;
            }

            set
            {
                // After each text change, command bindings are asked to re-query CanExecute, which
                // re-runs the submit command's HasText check.
                _ = this.SetProperty(ref this.text, value, CommandManager.InvalidateRequerySuggested);
            }
        }

        public DateTime DateTime
        {
            get => this.dateTime;
            protected set
            {
                this.dateTime = value;
                NotifyTimeChanged();

                // Unsubscribing first keeps repeated sets from attaching the handler twice.
                // Removing a handler that is not attached has no effect.
                ThreadedCommentsVM.UpdateCommentTime -= NotifyTimeChanged;

                // Example: a comment from 3 hours ago subscribes, and one from 2 days ago does
                // not. The check runs only when the value is assigned, so a subscribed comment
                // keeps refreshing after it passes one day.
                if (DateTime.Now - value < commentTooOldToUpdate)
                {
                    ThreadedCommentsVM.UpdateCommentTime += NotifyTimeChanged;
                }
            }
        }

        public CommentThreadViewModel Parent { get; protected set; }

        /// <summary>
        /// Built from the current culture's short date and short time patterns, joined with a
        /// space.
        /// </summary>
        public string DisplayDateString => ToDisplayDateAbsolute();

        public bool ShowDateString => true;
        public bool ShowReplies => true;

        /// <summary>
        /// A null EditingCommentId never equals an int, so once the owner clears it, no comment
        /// reports that it is editing.
        /// </summary>
        public bool IsEditing => Id == ThreadedCommentsVM.EditingCommentId;

        public virtual bool IsEditingCurrentThread => Parent?.Id == ThreadedCommentsVM.EditingThreadId;

        /// <summary>
        /// Deleting is blocked while any comment is being edited, not only this one.
        /// </summary>
        public bool CanDelete => !IsEditing && !IsEditingCurrentThread && !ThreadedCommentsVM.IsEditingComment;

        public bool IsChanged => InitialText != Text;

        public bool HasText => !string.IsNullOrWhiteSpace(Text);

        public string AdditionalInfo { get; set; }

        /// <summary>
        /// Delete and start-edit are wrapped in PremiumFeatureCommand with the label "Threaded
        /// Comment"; submit and discard are plain delegate commands.
        /// </summary>
        public ICommand DeleteCommentCommand => deleteCommentCommand ?? (deleteCommentCommand =
            new MiraLor.Commands.PremiumFeatureCommand(new MiraLor.DelegateCommand(DeleteCommentCommandWrapper, CanDeleteCommentCommandImpl), "Threaded Comment"));

        public ICommand StartEditCommentCommand => startEditCommentCommand ?? (startEditCommentCommand =
            new MiraLor.Commands.PremiumFeatureCommand(new MiraLor.DelegateCommand(StartEditCommentImpl, _ => !ThreadedCommentsVM.IsEditingComment), "Threaded Comment"));

        public ICommand SubmitCommentEditCommand => submitCommentEditCommand ?? (submitCommentEditCommand =
            new MiraLor.DelegateCommand(SubmitCommentEditImpl, CanSubmitCommentEditImpl));

        public ICommand DiscardCommentEditCommand => discardCommentEditCommand ?? (discardCommentEditCommand =
            new MiraLor.DelegateCommand(DiscardCommentEditImpl));

        public virtual string AutomationId => $"Comment_{Id}";

        public void SubmitEdit()
        {
            SetInitialTextToCurrentText();
        }

        public void DiscardEdit()
        {
            Text = InitialText;
        }

        public void SetInitialTextToCurrentText()
        {
            InitialText = Text;
        }

        public void NotifyIsEditingChanged()
        {
            NotifyPropertyChanged(nameof(IsEditing));
            NotifyPropertyChanged(nameof(IsEditingCurrentThread));
        }

        protected void NotifyTimeChanged() => NotifyPropertyChanged(nameof(DisplayDateString));

        protected virtual void DeleteCommentCommandWrapper(object param)
        {
            DeleteCommentImpl(param);
        }

        protected virtual void DeleteCommentImpl(object param) => ThreadedCommentsVM.DeleteComment(Id);

        protected virtual bool CanDeleteCommentCommandImpl(object param) => CanDelete;

        /// <summary>
        /// The text is captured before the id is marked as editing, so a later discard restores it.
        /// Setting EditingCommentId also makes the owner notify this comment.
        /// </summary>
        protected virtual void StartEditCommentImpl(object param)
        {
            SetInitialTextToCurrentText();
            ThreadedCommentsVM.EditingCommentId = Id;
        }

        protected virtual void SubmitCommentEditImpl(object param)
        {
            // The owner submits only if the comment's text changed; otherwise it just ends
            // editing.
            ThreadedCommentsVM.SubmitCommentEditCommand?.Execute(new EditCommentCommandParameter(Id, Text));
        }

        /// <summary>
        /// Both the local non-blank check and the owner's CanExecute for the same id and text must
        /// pass. A null owner command gives false.
        /// </summary>
        protected virtual bool CanSubmitCommentEditImpl(object param) => HasText && ThreadedCommentsVM.SubmitCommentEditCommand?.CanExecute(new EditCommentCommandParameter(Id, Text)) == true;

        protected virtual void DiscardCommentEditImpl(object param)
        {
            // The owner restores its EditingComment's text, stops editing and removes any
            // temporary thread.
            ThreadedCommentsVM.DiscardCommentEditCommand?.Execute(param);
        }

        private string ToDisplayDateAbsolute()
        {
            if (string.IsNullOrEmpty(displayDatePattern))
            {
                DateTimeFormatInfo dateTimeFormat = CultureInfo.CurrentCulture.DateTimeFormat;

                displayDatePattern = $"{dateTimeFormat.ShortDatePattern} {dateTimeFormat.ShortTimePattern}";
            }

            return string.Format(DateTime.ToString(displayDatePattern));
        }

        /// <summary>
        /// Example: 45 minutes ago gives the minutes-ago text with 45. 90 minutes gives the
        /// hour-ago text. 5 hours gives the hours-ago text with 5. 30 hours exceeds the one-day
        /// limit, so the short date is shown.
        /// </summary>
        private string ToDisplayDateRelative()
        {
            TimeSpan timeDiff = DateTime.Now - DateTime;

            if (timeDiff.TotalMinutes < 1)
            {
                return SharedStrings.CommentNow;
            }
            else if (timeDiff.TotalMinutes < 2)
            {
                return SharedStrings.CommentMinuteAgo;
            }
            else if (timeDiff.TotalMinutes < 60)
            {
                return string.Format(SharedStrings.CommentEditedMinutesAgo, timeDiff.Minutes);
            }
            else if (timeDiff.TotalHours < 2)
            {
                return SharedStrings.CommentEditedHourAgo;
            }
            else if (timeDiff < commentTooOldToUpdate)
            {
                return string.Format(SharedStrings.CommentEditedHoursAgo, timeDiff.Hours);
            }
            else
            {
                return string.Format(SharedStrings.CommentEditedOn, DateTime.ToShortDateString());
            }
        }
    }
}
