/*
 * Tracks one on-canvas comment indicator that can stand for one or several comment threads, keyed
 * by their ids. SetupCommentIds, AppendCommentIds and RemoveCommentIds rebuild the id list and its
 * multiple-comments flag. IsChecked follows the shared ThreadedCommentsViewModel's selected thread
 * through a property-change subscription. Setting IsChecked to true steps the selection to the
 * next id. Equality and hashing compare the id sequence in order.
 */
using MiraLor;
using Prism.Mvvm;
using System.ComponentModel;

namespace OfficeSuite.Wpf.Controls.Comments.BaseClasses
{
    public class CommentIndicatorViewModel : ViewModelBase, IEquatable<CommentIndicatorViewModel>
    {
        /// <summary>
        /// Null until SetupCommentIds is first called; every change goes through that method.
        /// </summary>
        public IEnumerable<int> CommentIds { get; private set; }
        public ThreadedCommentsViewModel ThreadedCommentsVM { get; }
        
        private bool pointsToMultipleComments;
        public bool PointsToMultipleComments
        {
            get => pointsToMultipleComments;
            set => SetProperty(ref pointsToMultipleComments, value);
        }

        /// <summary>
        /// Joins the ids with underscores, e.g. ids 3 and 7 give "CommentIndicator_3_7".
        /// </summary>
        public string AutomationId => "CommentIndicator_" + CommentIds.Select(id => id.ToString()).Aggregate((x, y) => x + "_" + y);
        public bool IsChecked
        {
            // A null selection becomes -1, so no id matches unless -1 is itself an id.
            get => CommentIds.Contains(ThreadedCommentsVM.SelectedThreadId ?? -1);
            set
            {
                // Only true acts; false is ignored, so clicking a checked indicator moves to the
                // next comment instead of unchecking.
                if (value == true)
                {
                    SelectNextComment();
                }
            }
        }

        public CommentIndicatorViewModel(ThreadedCommentsViewModel threadedCommentsVM)
        {
            ThreadedCommentsVM = threadedCommentsVM;
            // The indicator listens through a weak event, so the view model does not keep it
            // reachable.
            PropertyChangedEventManager.AddHandler(ThreadedCommentsVM, ThreadedCommentsVM_PropertyChanged, string.Empty);
        }

        private void ThreadedCommentsVM_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ThreadedCommentsVM.SelectedThreadId))
            {
                NotifyPropertyChanged(nameof(IsChecked));
            }
        }


        public void SetupCommentIds(IEnumerable<int> commentIds)
        {
            CommentIds = commentIds;
            PointsToMultipleComments = (commentIds.Count() > 1);
        }

        public void AppendCommentIds(IEnumerable<int> additionalCommentIds)
        {
            // Union drops duplicates and the result is re-sorted ascending.
            SetupCommentIds(CommentIds.Union(additionalCommentIds).OrderBy(id => id));
        }

        public void RemoveCommentIds(IEnumerable<int> removedCommentIds)
        {
            // Keeps the remaining ids in their current order.
            SetupCommentIds(CommentIds.Except(removedCommentIds));
        }

        void SelectNextComment()
        {
            // FindIndex gives -1 when the selection is not among the ids, so counter becomes 0 and
            // the first id is chosen. With ids 3 and 7: selected 3 gives 1, picking 7; selected 7
            // gives 2 % 2 = 0, wrapping to 3.
            var counter = CommentIds.ToList().FindIndex(id => id == ThreadedCommentsVM.SelectedThreadId) + 1;
            var ci = (counter) % CommentIds.Count();
            ThreadedCommentsVM.SelectComment(CommentIds.ElementAt(ci));
        }

        #region Equality Functions
        public override bool Equals(object? obj)
        {
            return obj is CommentIndicatorViewModel VM && Equals(VM);
        }

        public override int GetHashCode()
        {
            // The hash comes from the ids in order, matching Equals.
            if (CommentIds == null)
                return 0;
            var hash = new HashCode();
            foreach (var id in CommentIds)
                hash.Add(id);
            return hash.ToHashCode();
        }
        public bool Equals(CommentIndicatorViewModel other)
        {
            if (CommentIds == null)
                return false;

            // Order-sensitive: ids 3,7 and 7,3 are not equal.
            return CommentIds.SequenceEqual(other.CommentIds);
        }
        #endregion
    }
}
