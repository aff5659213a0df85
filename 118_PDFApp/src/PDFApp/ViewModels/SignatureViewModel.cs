/*
 * Backs the signature submenu. Opening it loads saved signature drawings from local storage; when
 * a user is logged in, it also syncs with the cloud and reloads if the stored index no longer
 * matches. Closing it releases the drawings. It also offers handwriting fonts for typed signatures
 * and image picking for the add-signature dialog. Font data is static, loaded once at type
 * initialization, and the selected font is shared by all instances. Continuations run on the UI
 * context so that property notifications fire there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using MiraLor.BrivoVia;
using PDF;
using PDFCommon.Stamps;
using CloudDrawingsStorage = PDFCommon.Stamps.SyncedDrawingsStorage;

namespace PDFCommon.ViewModels
{
	public class SignatureViewModel : MiraLor.ViewModelBase
	{
		public SignatureViewModel(PDF.Controls.PagedDocument document)
		{
			this.document = document;
		}

		public MiraLor.DelegateCommand SubmenuOpenedCommand
		{
			get
			{
				// Each get returns a new command instance.
				return new MiraLor.DelegateCommand((arg) => ColectSignatures());
			}
		}

		public MiraLor.DelegateCommand SubmenuClosedCommand
		{
			get
			{
				return new MiraLor.DelegateCommand((arg) =>
				{
					// Reset the collection in order to release the drawings.
					signaturesList = null;
				});
			}
		}
		public MiraLor.DelegateCommand DeleteSignatureCommand
		{
			get
			{
				return new MiraLor.DelegateCommand((arg) => DeleteSignature(arg));
			}
		}

		public IEnumerable<DrawingsStorageItem> SignaturesList
		{
			get { return signaturesList; }
		}

		public bool CanInsertSignature
		{
			get
			{
				if (document == null)
				{
					return false;
				}
				// Insertion needs no save in progress, both fill-in and modify permissions, and
				// IsFormEmpty.
				return
					document.IsSaveInProgress == false &&
					document.Permissions.HasFlag(PDF.Controls.Permissions.FormFillIn) == true &&
					document.Permissions.HasFlag(PDF.Controls.Permissions.GeneralModify) == true &&
					document.IsFormEmpty == true;
			}
		}

		public bool CanAddSignature
		{
			get
			{
				// False until the drawings are loaded; Count() enumerates the list, and at 10 or
				// more items adding is refused.
				return signaturesList != null && signaturesList.Count() < 10;
			}
		}

		public bool IsFontComboEnabled
		{
			get 
			{
				return haveFonts;
			}
		}

		public bool HasSeparator
		{
			get 
			{
				return signaturesList != null && signaturesList.Count() > 0;
			}
		}

		public List<FontFamily> SignatureFonts 
		{
			get 
			{ 
				return signatureFonts; 
			}
		}

		public FontFamily SelectedFont
		{
			get 
			{
				if (selectedFont == null) 
				{
					selectedFont = defaultFont;
				}
				return selectedFont; 
			}
			set 
			{ 
				// Assigning null falls back to the default font rather than storing null.
				selectedFont = value == null ? defaultFont : value; 
				NotifyPropertyChanged("SelectedFont"); 
			}
		}

		public bool IsLoadingFromCloud
		{
			get
			{
				return this.isLoadingFromCloud;
			}
			set
			{
				this.isLoadingFromCloud = value;
				NotifyPropertyChanged("IsLoadingFromCloud");
			}
		}

		/// <summary>
		/// Creates a clone of the given read only drawing and sets the default
		/// pen, brush and border width in order to use it as a cursor.
		/// </summary>
		public static Drawing UpdateDrawingCursor(Drawing readOnlyDrawing)
		{
			Drawing drawing = readOnlyDrawing.Clone();

			// The clone's children are swapped for recursively processed clones of the originals,
			// so every leaf geometry gets the stamp defaults.
			if (drawing is DrawingGroup)
			{
				var group = drawing as DrawingGroup;
				group.Children.Clear();

				var originalGroup = readOnlyDrawing as DrawingGroup;

				foreach (var childDrawing in originalGroup.Children)
				{
					group.Children.Add(UpdateDrawingCursor(childDrawing));
				}

				return drawing;
			}
			// Transparent means there is no color override, and a border width of 0 keeps each
			// pen's own thickness.
			byte opacity = AnnotationEditorViewModel.GetDefultPropery<byte>(
					AnnotationEditorType.Stamp,
					MarkupEditorViewModel.OpacityPropertyName,
					byte.MaxValue);

			Color? newColor = null;

			Color defaoultPropertyColor = AnnotationEditorViewModel.GetDefultPropery<Color>(AnnotationEditorType.Stamp,
							AnnotationEditorViewModel.ColorPropertyName,
							Colors.Transparent);

			if (defaoultPropertyColor != Colors.Transparent)
			{
				// A default red (255,0,0) with opacity 128 gives ARGB (128,255,0,0) for both pen
				// and fill.
				newColor = Color.FromArgb(opacity, defaoultPropertyColor.R, defaoultPropertyColor.G, defaoultPropertyColor.B);
			}

			double borderWidth = AnnotationEditorViewModel.GetDefultPropery<double>(AnnotationEditorType.Stamp, AnnotationEditorViewModel.BorderWidthPropertyName, 0);

			if (drawing is GeometryDrawing)
			{
				GeometryDrawing gd = drawing as GeometryDrawing;

				if (gd.Pen != null)
				{
					if (newColor.HasValue)
					{
						gd.Pen.Brush = new SolidColorBrush(newColor.Value);
					}
					else if (gd.Pen.Brush is SolidColorBrush)
					{
						// Without an override, a solid brush keeps its RGB and takes only the
						// default opacity; other brush types stay unchanged.
						var sb = gd.Pen.Brush as SolidColorBrush;
						gd.Pen.Brush = new SolidColorBrush(Color.FromArgb(opacity, sb.Color.R, sb.Color.G, sb.Color.B));
					}

					if (borderWidth > 0)
					{
						gd.Pen.Thickness = borderWidth;
					}
				}

				if (gd.Brush != null)
				{
					if (newColor.HasValue)
					{
						gd.Brush = new SolidColorBrush(newColor.Value);
					}
					else if (gd.Brush is SolidColorBrush)
					{
						var sb = gd.Brush as SolidColorBrush;
						gd.Brush = new SolidColorBrush(Color.FromArgb(opacity, sb.Color.R, sb.Color.G, sb.Color.B));
					}
				}
			}

			return drawing;
		}

		static List<FontFamily> LoadFonts()
		{
			var result = new List<FontFamily>();

			var fonts = new System.Drawing.Text.InstalledFontCollection();

			foreach (System.Drawing.FontFamily fontFamily in fonts.Families)
			{
				// Keeps only installed families whose names appear in neededFonts, in the order
				// the installed collection lists them.
				if (neededFonts.Contains(fontFamily.Name))
				{
					result.Add(new FontFamily(fontFamily.Name));
				}
			}

			return result;
		}

		void ColectSignatures()
		{
			// The local load and the cloud sync start together. Each of them replaces
			// signaturesList and raises Notify on the UI context.
			DrawingsStorage.LoadDrawingsAsync()
				.ContinueWith((task) =>
				{
					this.signaturesList = task.Result;
					this.Notify();
				}, TaskScheduler.FromCurrentSynchronizationContext());

			// load from cloud
			if (BrivoVia.Instance.CurrentUser.IsLogged)
			{
				this.IsLoadingFromCloud = true;

				CloudDrawingsStorage.Instance.SyncWithCloudAsync()
					.ContinueWith(async (t) =>
					{
						// A failed sync skips the reload but still clears IsLoadingFromCloud. A
						// successful one reloads only when nothing is loaded yet or the index
						// paths differ from the loaded ids, in order.
						if (t.IsFaulted == false)
						{
							var idx = await Stamps.DrawingsStorageIndexFactory.LoadActiveIndexAsync();
							if (this.signaturesList == null || !Enumerable.SequenceEqual(idx.Paths, this.signaturesList.Select(i => i.Id)))
							{
								this.signaturesList = await DrawingsStorage.LoadDrawingsAsync();
								this.Notify();
							}
						}

						this.IsLoadingFromCloud = false;
					}, TaskScheduler.FromCurrentSynchronizationContext());
			}
		}

		void DeleteSignature(object arg)
		{
			// The list is collected again after removal finishes, whatever its outcome.
			DrawingsStorage.RemoveAsync(arg as string)
				.ContinueWith((t) => ColectSignatures(), TaskScheduler.FromCurrentSynchronizationContext());
		}

		/// <summary>
		/// Asks for the file of a signature's image, for the add-signature dialog whose context this is;
		/// null when none is chosen.
		/// </summary>
		public string SelectImageFile()
		{
			// Cleared first, so cancelling the dialog returns null instead of an earlier choice.
			selectedImageFile = null;
			SelectImage(null);
			return selectedImageFile;
		}

		/// <summary>
		/// Picks the image file through the system's open dialog; a program with its own file selector
		/// picks it there and hands it to <see cref="SelectImageCore"/>.
		/// </summary>
		protected virtual void SelectImage(object obj)
		{
			var openFileDialog = new Microsoft.Win32.OpenFileDialog();
			openFileDialog.Filter = "Image Files (*.jpg;*.bmp;*.png)|*.jpg;*.bmp;*.png|All files (*.*)|*.*";
			if (openFileDialog.ShowDialog() == true)
			{
				SelectImageCore(openFileDialog.FileName);
			}
		}

		protected void SelectImageCore(string fileName)
		{
			selectedImageFile = fileName;
		}

		/// <summary>
		/// Releases the loaded signatures, as closing the submenu does, before the view model is
		/// reused as a dialog's context.
		/// </summary>
		public void Reset()
		{
			signaturesList = null;
			Notify();
		}

		private void Notify()
		{
			// Raises every property derived from signaturesList.
			NotifyPropertyChanged("SignaturesList");
			NotifyPropertyChanged("CanAddSignature");
			NotifyPropertyChanged("HasSeparator");
		}

		static List<string> neededFonts = new List<string>()
		{ 
			"Gabriola", 
			"Book Antiqua Italic", 
			"Lucida Handwriting", 
			"Segoe Script" 
		};

		/// <summary>
		/// Static initializers run in text order, so neededFonts must stay above this line, and
		/// haveFonts and defaultFont below it.
		/// </summary>
		static List<FontFamily> signatureFonts = LoadFonts();

		static bool haveFonts = signatureFonts.Count == 0 ? false : true;

		public const int MaxSignaturesAllowedInDropdownMenus = 8;
		/// <summary>
		/// The last installed handwriting font is the default; when none is installed, the system
		/// default font name is used.
		/// </summary>
		static FontFamily defaultFont = 
			haveFonts ? signatureFonts.Last() 
					  : new FontFamily(System.Drawing.SystemFonts.DefaultFont.Name);

		IEnumerable<DrawingsStorageItem> signaturesList;
		/// <summary>
		/// Static, so a font chosen in one instance applies to all.
		/// </summary>
		static FontFamily selectedFont;

		private bool isLoadingFromCloud;
		private string selectedImageFile;
		private PDF.Controls.PagedDocument document;
	}
}
