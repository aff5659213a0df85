/*
 * Backs the attachments side bar. It builds one view model per embedded file found across the
 * document's pages, and uses an annotation-backed model when the file has a valid AnnotationId. It
 * shows them through a sortable collection view. The selection drives open, save, delete and
 * description editing through Prism commands, and a new selection also runs EditComment. Any
 * change in the embedded-file collection triggers a full rebuild. Dispose releases the collection
 * subscription, closes the collection and disposes the annotation-backed items.
 */
using PDF;
using PDF.Controls.Collections;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Data;
using System.Windows.Input;
using QuareFen.Logging;
using PDFApp;
using PDFCommon.Utils;
using MiraLor.Commands;
using System.Collections.Specialized;
using PDF.Controls;

namespace PDFCommon.Attachments
{
    public class AttachmentsSideBarViewModel : BindableBase, IDisposable
    {
        private PDF.Controls.PagedDocument document;
        private ObservableCollection<AttachmentViewModel> collection;
        private EmbeddedFilesCollection files;

        private AttachmentViewModel selectedFile;
        private bool isAscendingSorting;
        private SortBy sortByProperty;

        private DelegateCommand changeSortingDirectionCommand;
        private DelegateCommand openEmbeddedFileCommand;
        private DelegateCommand saveEmbeddedFileCommand;
        private DelegateCommand deleteEmbeddedFileCommand;
        private DelegateCommand editDescriptionCommand;

        public AttachmentsSideBarViewModel(PagedDocument document)
        {
            this.document = document;                              
            this.isAscendingSorting = true;

            collection = new ObservableCollection<AttachmentViewModel>();
            // AttachedFiles is the default view over collection, so sorting changes only the
            // view's order and never reorders collection itself.
            AttachedFiles = CollectionViewSource.GetDefaultView(collection);
            InitAttachments();

            // Subscribes only after InitAttachments, because InitAttachments is what creates the
            // files collection.
            files.CollectionChanged += Attachments_CollectionChanged;

            InitCommands();
        }
        private void Attachments_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InitAttachments();            
        }

        /// <summary>
        /// Both sort setters reapply the sort description right after storing the value, so the
        /// view reorders as soon as the direction or key changes.
        /// </summary>
        public bool IsAscendingSorting
        {
            get => this.isAscendingSorting;
            set
            {
                SetProperty(ref isAscendingSorting, value);
                SetSortDescription();
            }
        }
        public SortBy SortByProperty
        {
            get => this.sortByProperty;
            set
            {
                SetProperty(ref sortByProperty, value);
                SetSortDescription();
            }
        }
        /// <summary>
        /// The chosen name becomes the property path of the SortDescription, so every SortBy member
        /// name must match a property on AttachmentViewModel.
        /// </summary>
        public string[] SortByProperties => Enum.GetNames(typeof(SortBy));
        public ICollectionView AttachedFiles { get; private set; }
        public AttachmentViewModel SelectedFile
        {
            get => this.selectedFile;
            set
            {
                // The equality guard stops EditComment from running again when the same item is
                // re-selected.
                if (this.selectedFile != value)
                {
                    // Refreshes state tied to the selection: the annotation flag, the keyboard
                    // delete target and Open/Save/Delete availability.
                    this.SetProperty(ref selectedFile, value);
                    this.RaisePropertyChanged("IsSelectedFileAnnotation");
                    // The keyboard delete command is re-evaluated on each get and depends on the
                    // selection, so bindings must be told to read it again.
                    this.RaisePropertyChanged("DeleteAttachmentWithKeyboardCommand");
                    this.openEmbeddedFileCommand.RaiseCanExecuteChanged();
                    this.saveEmbeddedFileCommand.RaiseCanExecuteChanged();
                    this.deleteEmbeddedFileCommand.RaiseCanExecuteChanged();
                    
                    if (this.selectedFile != null)
                    {
                        AnnotationProperties properties = new AnnotationProperties()
                        {                            
                            PageId = this.selectedFile.PageId,
                            AnnotationId = this.selectedFile.AnnotationId
                        };
                        // Runs for every non-null selection, with no command target, passing the
                        // selected item's page and annotation ids.
                        PDFCommands.EditComment.Execute(properties, null);
                    }
                }
            }
        }
        public bool IsSelectedFileAnnotation
        {
            get
            {
                var file = this.SelectedFile;
                return file == null ? false : file.AnnotationId.IsValid();
            }
        }

        /// <summary>
        /// Either invalid id clears the selection. Otherwise items are matched on AnnotationId
        /// alone; pageId is not compared, and no match leaves the selection null.
        /// </summary>
        public void SelectAttachment(ObjectId pageId, ObjectId annotationId)
        {
            if(pageId == PDF.ObjectId.InvalidObjectId || annotationId == PDF.ObjectId.InvalidObjectId )
            {
                this.SelectedFile = null;
            }
            else
            {
                this.SelectedFile = this.collection.Where(a => a.AnnotationId == annotationId).FirstOrDefault();
            }
        }

        public ICommand ChangeSortingDirectionCommand => this.changeSortingDirectionCommand;
        public ICommand OpenEmbeddedFileCommand => this.openEmbeddedFileCommand;
        public ICommand SaveEmbeddedFileCommand => this.saveEmbeddedFileCommand;
        /// <summary>
        /// Each get returns a new PremiumFeatureCommand that wraps the shared delete command, and
        /// the same holds for EditEmbeddedFileDescriptionCommand.
        /// </summary>
        public ICommand DeleteEmbeddedFileCommand => new PremiumFeatureCommand(this.deleteEmbeddedFileCommand, "Attachments");
        public virtual ICommand EmbedFileCommand => null;
        public ICommand EditAnnotationDescriptionCommand => this.editDescriptionCommand;
        public ICommand EditEmbeddedFileDescriptionCommand => new PremiumFeatureCommand(this.editDescriptionCommand, "Attachments");        

        public ICommand DeleteAttachmentWithKeyboardCommand
        {
            get
            {
                // Annotation-backed attachments are deleted through the generic Delete routed
                // command. Document-level embedded files go through the premium-wrapped delete.
                return IsSelectedFileAnnotation ? ApplicationCommands.Delete : this.DeleteEmbeddedFileCommand;
            }
        }

        private bool disposed = false;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                // Unsubscribes before Close so that closing cannot trigger a rebuild.
                files.CollectionChanged -= Attachments_CollectionChanged;
                files.Close();
                // Only the annotation-backed items hold page event subscriptions, so only they are
                // disposed.
                foreach (var attachment in collection.OfType<AnnotationAttachmentViewModel>())
                {
                    attachment.Dispose();
                }
            }

            disposed = true;
        }

        private void ChangeDirection() => this.IsAscendingSorting = !this.IsAscendingSorting;
        
        /// <summary>
        /// Rebuilds from scratch. It clears the items and creates a new embedded-file collection
        /// over the current pages. It then picks a view-model type per file by whether its
        /// AnnotationId is valid, and reapplies the current sort.
        /// </summary>
        private void InitAttachments()
        {            
            this.collection.Clear();

            this.files = new EmbeddedFilesCollection { Pages = this.document.Pages };

            foreach (EmbeddedFileInfo fileInfo in this.files)
            {
                if (fileInfo.AnnotationId.IsValid())
                {
                    this.collection.Add(new AnnotationAttachmentViewModel(fileInfo, this.document));
                }
                else
                {
                    this.collection.Add(new AttachmentViewModel(fileInfo, this.document));
                }
            }

            this.SetSortDescription();
        }

        private void SetSortDescription()
        {
            var sortingDirection = IsAscendingSorting ? ListSortDirection.Ascending :  ListSortDirection.Descending;

            // Clears before adding so that the view always holds exactly one sort key.
            this.AttachedFiles.SortDescriptions.Clear();
            this.AttachedFiles.SortDescriptions.Add(new SortDescription(SortByProperty.ToString(), sortingDirection));            
        }
        private void InitCommands()
        {
            this.changeSortingDirectionCommand = new DelegateCommand(ChangeDirection);
            this.openEmbeddedFileCommand = new DelegateCommand(Open, CanOpen);            
            this.saveEmbeddedFileCommand = new DelegateCommand(Save, CanSave);
            this.deleteEmbeddedFileCommand = new DelegateCommand(Delete, CanDelete);            
            // Only the edit command observes SelectedFile. Open, save and delete are refreshed by
            // hand in the SelectedFile setter.
            this.editDescriptionCommand = new DelegateCommand(Edit, CanEdit).ObservesProperty(() => SelectedFile);
        }

        private bool CanEdit() => this.SelectedFile != null;
        private void Edit() => this.SelectedFile.EditDescription();

        /// <summary>
        /// Removes the file by name from the name dictionary and commits the change. Any failure
        /// goes to the application error handler instead of propagating.
        /// </summary>
        private void Delete()
        {
            try
            {
                this.document.NameDictionary.RemoveEmbeddedFile(this.SelectedFile.Name);                
                this.document.NameDictionary.CommitModifications();
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, true);
            }
        }

        /// <summary>
        /// Needs a named selection and the EFModify permission flag, so unnamed items and documents
        /// without that permission cannot delete.
        /// </summary>
        private bool CanDelete() => this.SelectedFile?.Name != null && this.document.EffectivePermissions.HasFlag(Permissions.EFModify);
        
        private void Save()
        {
            try
            {
                // Save and Open each wrap the selection's FileSpecification in a new Attachment. A
                // failure is reported to the user and also written to the debug log under its own
                // tag.
                Attachment attachment = new Attachment(this.SelectedFile.FileSpecification, this.document);
                attachment.Save();
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, true);
                Log.WriteDebug("SAVE_ATTACHED_FILE", ex.Message);
            }
        }

        private bool CanSave() => this.SelectedFile != null;
        
        private void Open()
        {
            try
            {
                Attachment attachment = new Attachment(this.SelectedFile.FileSpecification, this.document);
                attachment.Open();
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, true);
                Log.WriteDebug("OPEN_ATTACHED_FILE", ex.Message);
            }
        }

        private bool CanOpen() => this.SelectedFile != null;
    }
}
