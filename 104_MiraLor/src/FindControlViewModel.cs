/*
 * Holds the find state behind the find bar and hands the actual searching to an
 * IFindControlAdapter supplied at construction. The Find Next and Find Prev commands call the
 * adapter and store the Task it returns in FindOperation. While that task is held, IsFindEnabled
 * is false and HasRunningOperation is true, and a continuation on the UI thread drops the task
 * once it ends. Changes to FindText, the adapter's CanFindChanged event and each FindOperation
 * assignment all raise notification for IsFindEnabled, so bound views re-read it. Cancelling is
 * left to the adapter, and the stored task is cleared only through that continuation.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MiraLor
{
	public class FindControlViewModel : ViewModelBase
	{
		#region Commands members

		private DelegateCommand mFindNextCommand;
		private DelegateCommand mFindPrevCommand;
		private DelegateCommand mCancelFindCommand;
		private Task mCurrentFindOperation;

		#endregion Commands members

		#region Properties members

		private string mFindText;
		private bool mFlagMatchWholeWords;
		private bool mFlagCaseSensitive;
		private bool mFlagSearchInSelection;
		private bool mIsSearchInSelectionEnabled;

		#endregion Properties members

		#region Properties

		public static readonly string FindTextProperty						= "FindText";
		public static readonly string HasRunningOperationProperty			= "HasRunningOperation";
		public static readonly string FlagMatchWholeWordsProperty			= "FlagMatchWholeWords";
		public static readonly string FlagCaseSensitiveProperty				= "FlagCaseSensitive";
		/// <summary>
		/// Holds the name FindTextTruncated, so a FindText change also refreshes the truncated
		/// text.
		/// </summary>
		public static readonly string FindNextTruncatedProperty				= "FindTextTruncated";

		public string FindText
		{
			get { return mFindText; }
			set
			{
				// Null and unchanged values are ignored, so FindText stays null only until the
				// first non-null assignment; each real change also refreshes the values derived
				// from it.
				if (value != null && mFindText != value)
				{
					mFindText = value;
					NotifyPropertyChanged(FindTextProperty);
					NotifyPropertyChanged(FindNextTruncatedProperty);
					NotifyPropertyChanged("IsFindEnabled");
				}
			}
		}

		public string FindTextTruncated
		{
			get
			{
				if (FindText != null && FindText.Length > 240) // since we compute "Find Next"/"Find Prev" for every button, limit how much has to be drawn
				{
					// Example: a 300-character text returns its first 240 characters plus "...",
					// 243 characters in all; a text of exactly 240 characters is returned
					// unchanged.
					return FindText.Substring(0, 240) + "...";
				}

				return FindText;
			}
		}

		public BindingList<string> FindTextItems { get; set; }

		public bool FlagMatchWholeWords
		{
			get { return mFlagMatchWholeWords; }
			set
			{
				if (mFlagMatchWholeWords != value)
				{
					mFlagMatchWholeWords = value;
					NotifyPropertyChanged(FlagMatchWholeWordsProperty);
				}
			}
		}

		public bool FlagCaseSensitive
		{
			get { return mFlagCaseSensitive; }
			set
			{
				if (mFlagCaseSensitive != value)
				{
					mFlagCaseSensitive = value;
					NotifyPropertyChanged(FlagCaseSensitiveProperty);
				}
			}
		}

		public bool FlagSearchInSelection
		{
			get { return mFlagSearchInSelection; }
			set
			{
				if (mFlagSearchInSelection != value)
				{
					mFlagSearchInSelection = value;

					NotifyPropertyChanged("FlagSearchInSelection");

					// Subscribers are called after the property notification, with no arguments,
					// and read the new value from the property.
					if (FlagSearchInSelectionChanged != null)
						FlagSearchInSelectionChanged();
				}
			}
		}
		
		public bool IsSearchInSelectionEnabled
		{
			get { return mIsSearchInSelectionEnabled; }
			set
			{
				if (mIsSearchInSelectionEnabled != value )
				{
					mIsSearchInSelectionEnabled = value;
					NotifyPropertyChanged("IsSearchInSelectionEnabled");
				}
			} 
		}

		public bool IsFindEnabled
		{
			get 
			{
				// All three must hold: the adapter allows finding, the text is non-empty, and no
				// find task is being held.
				return FindApplicationAdapter.CanFind
					   && !string.IsNullOrEmpty(FindText)
					    && mCurrentFindOperation == null;
			}
		}

		public bool HasRunningOperation
		{
			get { return mCurrentFindOperation != null; }
		}

		public ICommand FindNextCommand
		{
			// Created on first access and reused afterwards; its CanFind predicate checks only the
			// adapter, not the text or a running task, which are covered by IsFindEnabled.
			get { return mFindNextCommand ?? (mFindNextCommand = new DelegateCommand(ExecuteFindNext, CanFind)); }
		}

		public ICommand FindPrevCommand
		{
			get { return mFindPrevCommand ?? (mFindPrevCommand = new DelegateCommand(ExecuteFindPrev, CanFind)); }
		}

		public ICommand CancelFindCommand
		{
			get { return mCancelFindCommand ?? (mCancelFindCommand = new DelegateCommand(ExecuteCancelFind)); }
		}

		//used for both find operation
		protected IFindControlAdapter FindApplicationAdapter { get; set; }

		protected Task FindOperation
		{
			get { return mCurrentFindOperation; }
			set
			{
				mCurrentFindOperation = value;

				if (mCurrentFindOperation != null)
				{
					// Clears the task on the UI thread after it finishes, faults or is cancelled,
					// unless a newer task has replaced it. FromCurrentSynchronizationContext needs
					// a synchronization context, so set this from the UI thread.
					mCurrentFindOperation.ContinueWith(task => { if (mCurrentFindOperation == task) FindOperation = null; }, TaskScheduler.FromCurrentSynchronizationContext());
				}

				// Raised on every assignment, including null, so views re-read both properties
				// when a task starts and again when the continuation clears it.
				NotifyPropertyChanged("IsFindEnabled");
				NotifyPropertyChanged(HasRunningOperationProperty);
			}
		}
		#endregion Properties

		public event System.Action FlagSearchInSelectionChanged;

		#region Constructors
		public FindControlViewModel(IFindControlAdapter findApplicationAdapter)
		{
			FindTextItems = new BindingList<string>();
			FindApplicationAdapter = findApplicationAdapter;
			// Subscribing dereferences the adapter, so it must be non-null at construction; the
			// handler only re-raises IsFindEnabled.
			FindApplicationAdapter.CanFindChanged += this.FindControlViewModel_CanFindChanged;
		}
		#endregion Constructors

		#region Commands implementations
		public void ExecuteFindNext(object param)
		{
			if (FindApplicationAdapter != null)
			{
				// A null task from the adapter leaves FindOperation null, so no continuation is
				// attached and find stays enabled.
				FindOperation = FindApplicationAdapter.FindNext();
			}
		}

		public void ExecuteFindPrev(object param)
		{
			if (FindApplicationAdapter != null)
			{
				FindOperation = FindApplicationAdapter.FindPrev();
			}
		}

		public void ExecuteCancelFind(object param)
		{
			if (FindApplicationAdapter != null)
			{
				// Leaves FindOperation untouched; the held task is dropped by its continuation
				// once the adapter's task ends.
				FindApplicationAdapter.CancelFind();
			}
		}

		private bool CanFind(object a)
		{
			// Returns false when no adapter is set.
			return FindApplicationAdapter?.CanFind ?? false;
		}
		#endregion

		#region Callbacks
		private void FindControlViewModel_CanFindChanged()
		{
			NotifyPropertyChanged("IsFindEnabled");
		}

		#endregion Callbacks
	}
}
