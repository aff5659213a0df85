/*
 * Caches one thumbnail image per page id and renders missing ones in the background, one at a
 * time. Reading the indexer for an unknown id queues that id and returns null. LoadNextAsync takes
 * queued ids in order and renders a scaled copy of the page. Its continuation stores the image,
 * raises ThumbnailChanged and starts the next render. Page and document change events queue again
 * only ids that already have a cache entry. Setting Pages cancels the running render, reports
 * every cached image as gone, clears all state and waits for the render to finish.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace PDF.Controls.Collections
{
	/// <summary>
	/// Describes a change to one page's thumbnail; a null new image means the old one was dropped
	/// from the cache.
	/// </summary>
	public class ThumbnailChangedEventArgs : EventArgs
	{
		public ThumbnailChangedEventArgs( ObjectId pageId, ImageSource newThumbnail, ImageSource oldThumbnail )
		{
			PageId			= pageId;
			NewThumbanil	= newThumbnail;
			OldThumbnail	= oldThumbnail;
		}

        public ObjectId PageId { get; private set; }

        public ImageSource NewThumbanil { get; private set; }

        public ImageSource OldThumbnail { get; private set; }
	}

	public class ThumbnailStorage
	{
		/// <summary>
		/// While true, LoadNextAsync starts no render and queued ids stay queued.
		/// </summary>
		private Boolean Paused { get; set; }

		/// <summary>
		/// Ids waiting for a render, taken from the front. RequestThumbnail keeps out duplicates.
		/// </summary>
		private List<ObjectId> mPendingThumbnails = new List<ObjectId>();

		/// <summary>
		/// A key marks a page whose thumbnail was asked for. A null value means the render is still
		/// running or failed.
		/// </summary>
		private Dictionary<ObjectId, ImageSource> mThumbnails = new Dictionary<ObjectId, ImageSource>();

		protected PagesCollection mPages = null;

		private CancellationTokenSource mCancellationSource = null;

		/// <summary>
		/// The single running render. While it is non-null LoadNextAsync returns at once, so
		/// renders never overlap.
		/// </summary>
		private Task<BitmapSource> mTask = null;

		public event EventHandler< ThumbnailChangedEventArgs > ThumbnailChanged = null;

		public ThumbnailStorage( )
		{
			MaxImageHeight	= 100;
			MaxImageWidth	= 100;
		}

		public Boolean Contains( ObjectId pageId )
		{
			return mThumbnails.ContainsKey( pageId );
		}

        public Int32 MaxImageWidth { get; set; }

        public Int32 MaxImageHeight { get; set; }

		public PagesCollection Pages
		{
			get
			{
				return mPages;
			}
			set
			{
				if ( mPages == value ) {
					return;
				}

				// Cancelling first lets the running render's continuation see IsCanceled and drop
				// its result.
				if ( mCancellationSource != null ) {
					mCancellationSource.Cancel( );
					mCancellationSource = null;
				}

				if ( mPages != null ) {
					mPages.CollectionChanged						-= OnPagesCollectionChanged;
					mPages.Document.RotationChanged					-= OnDocumentRotationChanged;

					for ( Int32 index = 0; index < mPages.Count; ++index ) {
						if ( mPages.IsLoaded( index ) && ( mPages[ index ] != null ) ) {
							mPages[ index ].AnnotationChanged						-= OnPageChanged;
							mPages[ index ].AnnotationInserted						-= OnPageChanged;
							mPages[ index ].AnnotationRemoved						-= OnPageChanged;
							mPages[ index ].ContentChanged							-= OnPageContentChanged;
							mPages[ index ].SizeChanged								-= OnPageChanged;
							mPages[ index ].OptionalContentVisibilityChanged		-= OnPageChanged;
						}
					}
				}

				// Each cached image is reported with a null new image before the cache is cleared.
				foreach ( var thumbnail in mThumbnails ) {
					if ( thumbnail.Value != null ) {
						ThumbnailChanged?.Invoke( this, new ThumbnailChangedEventArgs( thumbnail.Key, null, thumbnail.Value ) );
					}
				}

				mThumbnails.Clear( );
				mPendingThumbnails.Clear( );

				// Cancellation makes Wait throw, so every exception is swallowed here.
				if ( mTask != null ) {
					try {
						mTask.Wait( );
					}
					catch ( Exception ) {
					}
				}

				mPages = value;

				if ( mPages != null ) {
					mPages.CollectionChanged					+= OnPagesCollectionChanged;
					mPages.Document.RotationChanged				+= OnDocumentRotationChanged;

					// Only pages that are already loaded are subscribed here;
					// OnPagesCollectionChanged subscribes pages that come in later through Add or
					// Replace.
					for ( Int32 index = 0; index < mPages.Count; ++index ) {
						if ( mPages.IsLoaded( index ) && ( mPages[ index ] != null ) ) {
							mPages[ index ].AnnotationChanged							+= OnPageChanged;
							mPages[ index ].AnnotationInserted							+= OnPageChanged;
							mPages[ index ].AnnotationRemoved							+= OnPageChanged;
							mPages[ index ].ContentChanged								+= OnPageContentChanged;
							mPages[ index ].SizeChanged									+= OnPageChanged;
							mPages[ index ].OptionalContentVisibilityChanged			+= OnPageChanged;
						}
					}
				}
			}
		}

		/// <summary>
		/// A cached id returns its image, which may be null while rendering or after a failure. An
		/// unknown id is queued and null is returned; the image arrives later through
		/// ThumbnailChanged.
		/// </summary>
		public ImageSource this[ ObjectId pageId ]
		{
			get
			{
				if ( mThumbnails.ContainsKey( pageId ) ) {
					return mThumbnails[ pageId ];
				}
				else {
					RequestThumbnail( pageId );
					return null;
				}
			}
		}

		private void RequestThumbnail( ObjectId pageId )
		{
			// An id that is already rendering has left this list, so it can be queued again.
			if ( mPendingThumbnails.Contains( pageId ) ) {
				return;
			}

			mPendingThumbnails.Add( pageId );

			LoadNextAsync( );
		}

		private void OnPagesCollectionChanged( Object sender, NotifyCollectionChangedEventArgs e )
		{
			// The old page loses its handlers and its cached image, with a notification. The new
			// page is subscribed but not rendered until the indexer asks for it.
			if ( e.Action == NotifyCollectionChangedAction.Replace ) {
				for ( Int32 index = 0; index < e.NewItems.Count; ++index ) {
					Page page = ( Page ) e.OldItems[ index ];
					if ( page != null ) {
						page.AnnotationChanged							-= OnPageChanged;
						page.AnnotationInserted							-= OnPageChanged;
						page.AnnotationRemoved							-= OnPageChanged;
						page.ContentChanged								-= OnPageContentChanged;
						page.SizeChanged								-= OnPageChanged;
						page.OptionalContentVisibilityChanged			-= OnPageChanged;

						mPendingThumbnails.Remove( page.Id );

						if ( mThumbnails.ContainsKey( page.Id ) ) {
							ImageSource thumbnail = mThumbnails[ page.Id ];
							mThumbnails.Remove( page.Id );

							ThumbnailChanged?.Invoke( this, new ThumbnailChangedEventArgs( page.Id, null, thumbnail ) );
						}
					}

					page = ( Page ) e.NewItems[ index ];
					if ( page != null ) {
						page.AnnotationChanged							+= OnPageChanged;
						page.AnnotationInserted							+= OnPageChanged;
						page.AnnotationRemoved							+= OnPageChanged;
						page.ContentChanged								+= OnPageContentChanged;
						page.SizeChanged								+= OnPageChanged;
						page.OptionalContentVisibilityChanged			+= OnPageChanged;
					}
				}
			}
			else if ( e.Action == NotifyCollectionChangedAction.Remove ) {
				// Removed pages leave the cache and the queue without a ThumbnailChanged
				// notification.
				for ( Int32 index = 0; index < e.OldItems.Count; ++index ) {
					Page page = ( Page ) e.OldItems[ index ];
					if ( page != null ) {
						mThumbnails.Remove( page.Id );
						mPendingThumbnails.Remove( page.Id );
					}
				}
			}
			else if ( e.Action == NotifyCollectionChangedAction.Add ) {
				for ( Int32 index = 0; index < e.NewItems.Count; ++index ) {
					Page page = ( Page ) e.NewItems[ index ];
					if ( page != null ) {
						page.AnnotationChanged							+= OnPageChanged;
						page.AnnotationInserted							+= OnPageChanged;
						page.AnnotationRemoved							+= OnPageChanged;
						page.ContentChanged								+= OnPageContentChanged;
						page.SizeChanged								+= OnPageChanged;
						page.OptionalContentVisibilityChanged			+= OnPageChanged;
					}
				}
			}
		}

        private void OnDocumentRotationChanged( Object sender, EventArgs e )
        {
			// Deferred to the dispatcher of the raising thread, then every cached id is queued
			// again.
			Dispatcher.FromThread( Thread.CurrentThread ).BeginInvoke( new Action( ( ) => {
				foreach ( ObjectId pageId in mThumbnails.Keys ) {
					RequestThumbnail( pageId );
				}
			} ) );
        }

        private void LoadNextAsync( )
		{
			if ( Paused || ( mTask != null ) || ( mPendingThumbnails.Count == 0 ) ) {
				return;
			}

			ObjectId pageId = mPendingThumbnails[ 0 ];
			mPendingThumbnails.RemoveAt( 0 );

			Page page = null;

			// An id whose page is no longer in the document, or is not loaded, is skipped and the
			// next queued id is tried.
			Int32? 	pageNumber 	= mPages.Document.TryGetPageNumber( pageId );

			if ( pageNumber == null ) {
				LoadNextAsync( );
				return;
			}

			page = mPages[ pageNumber.Value ];
			if ( page == null ) {
				LoadNextAsync( );
				return;
			}

			// Fits the page inside the max box while keeping its aspect ratio. For example, a
			// 600x800 page gives 100/600, about 0.167. Its height would then be 133, which is over
			// 100, so the factor becomes 100/800 = 0.125 and the result is 75x100.
			Double	scaleFactor		= ( ( Double ) MaxImageWidth ) / page.Width;
			if ( scaleFactor * page.Height > MaxImageHeight ) {
				scaleFactor	= ( ( Double ) MaxImageHeight ) / page.Height;
			}

			Int32	height			= ( Int32 ) ( scaleFactor * page.Height );
			Int32	width			= ( Int32 ) ( scaleFactor * page.Width );

			LoadContentFlags	flags			= LoadContentFlags.VectorContent | LoadContentFlags.Annotations;

			// One token source serves every render until Pages is replaced.
			if ( mCancellationSource == null ) {
				mCancellationSource	= new CancellationTokenSource( );
			}

			// A null placeholder makes the entry exist, which the continuation checks before
			// storing the result.
			if ( !mThumbnails.ContainsKey( page.Id ) ) {
				mThumbnails[ page.Id ] = null;
			}

			// Renders the whole page, vector content and annotations, straight into the target
			// size.
			mTask = PageViewportV2.LoadFragmentAsync( page, 0, 0, width, height, width, height, flags, mCancellationSource.Token );
			mTask.ContinueWith( ( task ) => {
				// Clearing mTask first is what lets the LoadNextAsync calls below start a new
				// render.
				mTask = null;

				// Cancellation comes from replacing Pages, which has already cleared both
				// collections. A page without an entry was removed or belongs to a replaced
				// collection. In both cases the result is dropped and the next pending page starts.
				if ( task.IsCanceled || !mThumbnails.ContainsKey( pageId ) ) {
					LoadNextAsync( );
					return;
				}

				if ( !task.IsFaulted ) {
					ImageSource	oldThumbnail	= null;

					if ( mThumbnails.ContainsKey( pageId ) ) {
						oldThumbnail	= mThumbnails[ pageId ];
					}

					// Overwrites the placeholder or the previous image, and passes the previous
					// one as the old image.
					mThumbnails[ pageId ] = ( ImageSource ) task.Result;

					ThumbnailChanged?.Invoke( this, new ThumbnailChangedEventArgs( pageId, task.Result, oldThumbnail ) );
				}
				else {
					// A failed page keeps a null entry, so the indexer will not queue it again
					// until a page change event does.
					mThumbnails[ pageId ] = null;
				}

				LoadNextAsync( );
			}, TaskScheduler.FromCurrentSynchronizationContext( ) );
		}

		private void OnPageChanged( Object sender, EventArgs args )
		{
			// Only pages whose thumbnail was asked for are queued for a refresh.
			Page page = ( Page ) sender;
			if ( mThumbnails.ContainsKey( page.Id ) ) {
				RequestThumbnail( page.Id );
			}
		}

		private void OnPageContentChanged( Object sender, PageContentChangedEventArgs args )
		{
			Page page = ( Page ) sender;
			// Changes to foreground elements alone do not trigger a new thumbnail.
			if ( ( !args.IsForegroundElementChanged ) && mThumbnails.ContainsKey( page.Id ) ) {
				RequestThumbnail( page.Id );
			}
		}

		/// <summary>
		/// Finds the page id by reference equality with a linear scan, and returns InvalidObjectId
		/// when nothing matches. A null argument matches the first entry that has no image yet.
		/// </summary>
		internal ObjectId GetPageId( ImageSource thumbnail )
		{			
			foreach ( KeyValuePair< ObjectId, ImageSource > pair in mThumbnails ) {
				if ( pair.Value == thumbnail ) {
					return pair.Key;
				}
			}

			return ObjectId.InvalidObjectId;
		}
	}
}
