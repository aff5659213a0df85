/*
 * Backs the shape-format side bar. ShapeFormatViewModel exposes one editor view model per
 * formatting section: size, picture, fill, stroke, effects, text fill, text stroke and chart. Each
 * is built when the current selection allows it and dropped when it does not. Small adapter
 * classes wrap the view model so those editors can reach the selection's engine editors, open a
 * change and commit it. Edits flow through BeginChangingShape or BeginChangingShapeText, then
 * through the adapter's CommitChange. Events subscribed in Initialize clear the cached editors and
 * re-raise the bound property names on the dispatcher, so the side bar rebuilds against the new
 * selection.
 */
using System;
using System.Windows;
using DocumentLibrary;
using QuareFen.Wpf.Controls;
using MiraLor;
using MiraLor.Commands;
using MiraLor.Controls;
using MiraLor.FileSystemIO;
using static MiraLor.ResourceManagement.OfficeCommandsBase;
using MiraLor.Utils;
using OfficeSuite.Localization.Resources;
using Prism.Mvvm;
using Spreadsheet.EventSources;
using Spreadsheet.Utils;
using TextEditing;

namespace Spreadsheet.ViewModels.SideBars
{
    /// <summary>
    /// Base for the shape adapters. Colour conversion and theme colours are forwarded to the owning
    /// view model, so every editor converts colours the same way.
    /// </summary>
    public class ColorEditor 
    {
        protected readonly ShapeFormatViewModel ViewModel;

        public ColorEditor( ShapeFormatViewModel vm )
        {
            ViewModel = vm;
        }

        public ThemeColorsViewModel ThemeColorsViewModel {  get { return ViewModel.ThemeColorsViewModel; } }

        /// <summary>
        /// Passes no tooltip. A null DrawML colour comes back as the view model's transparent
        /// automatic item.
        /// </summary>
        public ColorItem ToColorItem( DrawMLColor drawMLColor )
        {
            return ViewModel.ToColorItem( drawMLColor, null );
        }

        public DrawMLColor ToDrawMLColor( ColorItem colorItem )
        {
            return ViewModel.ToDrawMLColor( colorItem );
        }
    }

    /// <summary>
    /// Adapter for edits to the shape itself. ChangeShape routes through the view model so a change
    /// batch is open before the edit runs, and CommitChange commits only while a batch is open.
    /// </summary>
    public class GenericShapeEditor : ColorEditor, IShapeGenericEditBase
    {
        public GenericShapeEditor( ShapeFormatViewModel vm )
            : base( vm ) { }

        /// <summary>
        /// Text editing is stopped and a batch is begun if none is open; the function's result is
        /// then returned unchanged.
        /// </summary>
        public virtual R ChangeShape<R>( Func<R> func )
        {
            return ViewModel.BeginChangingShape( func );
        }

        public ShapesSheetEditor SheetEditor { get { return ViewModel.ShapesSheetEditor; } }

        /// <summary>
        /// With no open change batch this does nothing, so calling it without a prior ChangeShape
        /// is harmless.
        /// </summary>
        public virtual void CommitChange()
        {
            if ( ViewModel.IsPerformingChanges )
                 ViewModel.CommitChanges();
        }

        /// <summary>
        /// Mirrors SupportsFill, which is true for every selection here.
        /// </summary>
        public bool CanEditFill
        {
            get { return ViewModel.SupportsFill; }
        }

    }

    /// <summary>
    /// Adapter for the size and position section; it commits exactly as the base does.
    /// </summary>
    public class ShapeSheetEditor : GenericShapeEditor, IShapeSheetEdit
    {
        public ShapeSheetEditor( ShapeFormatViewModel vm )
            : base( vm ) { }

        public override void CommitChange()
        {
            base.CommitChange();
        }

    }

    /// <summary>
    /// Adapter for the picture section; it adds the change-picture action.
    /// </summary>
    public class PictureEditor : GenericShapeEditor, IPictureEdit
    {
        public PictureEditor( ShapeFormatViewModel vm )
            : base( vm ) { }

        /// <summary>
        /// Runs the view model's change-picture-file command, and only when that command reports it
        /// can execute.
        /// </summary>
        public void ChangePicture()
        {
            ViewModel.ChangePicture();
        }

        public override void CommitChange()
        {
            base.CommitChange();
        }
    }

    /// <summary>
    /// Adapter for the shape fill section.
    /// </summary>
    public class FillEditor : GenericShapeEditor, IShapeFillEdit
    {
        public FillEditor( ShapeFormatViewModel vm )
            : base( vm ) { }

        /// <summary>
        /// Resolved from the selection's sheet editor on every read. It is null when no sheet
        /// editor is active.
        /// </summary>
        public IShapeEditor IShapeEditor {
            get {
                return ViewModel.getShapeEditor();
            }
        }

        /// <summary>
        /// The fill-changed event is raised even when the base call committed nothing, so listeners
        /// refresh after every commit request.
        /// </summary>
        public override void CommitChange() 
        {
            base.CommitChange();
            ViewModel.OnShapeFillColorChanged();
        }

    }

    /// <summary>
    /// Adapter for the effects section.
    /// </summary>
    public class EffectsEditor : GenericShapeEditor, IEffectsEdit
    {
        public EffectsEditor( ShapeFormatViewModel vm )
            : base( vm ) { }

        /// <summary>
        /// Explicit implementation, reachable only through IEffectsEdit. It reads the selection's
        /// effects editor each time, which is null without a sheet editor.
        /// </summary>
        IShapeEffectsEditor IEffectsEdit.EffectsEditor
        {
            get {  return ViewModel.getShapeEffectsEditor(); }
        }

        public override void CommitChange()
        {
            base.CommitChange();
        }
    }

    /// <summary>
    /// Adapter for the shape outline section. Its editor is the selection's line editor, read on
    /// each access.
    /// </summary>
    public class StrokeEditor : GenericShapeEditor, IShapeStrokeEdit
    {
        public StrokeEditor( ShapeFormatViewModel vm )
            : base( vm ) { }

        public IShapeLineEditor IShapeEditor {
            get {
                return ViewModel.getShapeLineEditor();
            }
        }

        public override void CommitChange()
        {
            base.CommitChange();
        }


    }

    /// <summary>
    /// Adapter for the chart section. Editor is a single shared chart editor instance rather than
    /// one taken from the selection.
    /// </summary>
    public class ChartEditor : GenericShapeEditor, IChartElementEdit
    {
        public ChartEditor( ShapeFormatViewModel vm )
            : base( vm ) { }

        public IChartEditor Editor
        {
            get { return ExcelUIChartEditor.Instance;  }
        }

        /// <summary>
        /// A null id clears the chart element selection instead of selecting one. In both cases the
        /// selected shape's id is then announced as the selected object, converted to int, so
        /// listeners refresh.
        /// </summary>
        public void SelectChartElement( ChartElementId id )
        {
            if ( id != null )
            {
                ViewModelsFactory.SelectionViewModel.ExcelShapeEditorViewModel.SelectChartElement( id );
            } else
            {
                ViewModelsFactory.SelectionViewModel.ExcelShapeEditorViewModel.ClearElementSelection();
            }

            var old = ViewModelsFactory.SelectionViewModel.ExcelShapeEditorViewModel.SelectedShapeId;

            GlobalControlEvents.OnObjectSelected( this, (int) old.getValue() );
        }

    }

    /// <summary>
    /// Adapter for text formatting of the selected shapes. ChangeShape opens text changes on the
    /// text editor for this adapter's engine editor before running the edit, and CommitChange
    /// commits text changes for that same editor. Unlike GenericShapeEditor, it neither stops text
    /// editing nor opens a shape change batch.
    /// </summary>
    public abstract class ShapeTextEditor<T> : ColorEditor, IShapeGenericEdit<T>  
        where T : IShapeEditor
    {
        public ShapeTextEditor( ShapeFormatViewModel vm )
            : base( vm ) { }

        /// <summary>
        /// Left at default(T) here; subclasses override it to fetch the live engine editor on every
        /// read.
        /// </summary>
        public virtual T IShapeEditor { get;  }

        public R ChangeShape<R>( Func<R> changeFunc )
        {
            // The cast turns T into the interface BeginTextChanges takes. The constraint on T
            // guarantees the conversion exists.
            return ViewModel.BeginChangingShapeText( changeFunc, (IShapeEditor) IShapeEditor );
        }

        /// <summary>
        /// Commits through the view model's TextEditor, passing the same engine editor that
        /// ChangeShape began with.
        /// </summary>
        public virtual void CommitChange()
        {
            ViewModel.TextEditor.CommitTextChanges( IShapeEditor );
        }

    }

    /// <summary>
    /// Text fill adapter; its engine editor is the selection's text fill editor, or null without a
    /// sheet editor.
    /// </summary>
    public class TextFillEditor : ShapeTextEditor<IShapeEditor>
    {
        public TextFillEditor( ShapeFormatViewModel vm )
            : base( vm ) { }

        override public IShapeEditor IShapeEditor
        {
            get { return ViewModel.getTextFillEditor(); }
        }
    }

    /// <summary>
    /// Text outline adapter; its engine editor comes from the sheet editor's text line fill editor
    /// on each read.
    /// </summary>
    public class TextStrokeEditor : ShapeTextEditor<IShapeLineEditor>
    {
        public TextStrokeEditor( ShapeFormatViewModel vm )
            : base( vm ) { }

        override public IShapeLineEditor IShapeEditor 
        {
            get {  return ViewModel.getTextStrokeEditor(); }
        }
    }

    /// <summary>
    /// Colour helpers and theme colours shared by the sheet-level editors, all forwarded to the
    /// view model.
    /// </summary>
    public abstract class CommonEditor
    {
        protected ShapeFormatViewModel ViewModel;

        public CommonEditor( ShapeFormatViewModel viewModel )
        {
            ViewModel = viewModel;
        }

        /// <summary>
        /// Fixed at 0 for every instance.
        /// </summary>
        public int Idx { get { return 0; } }

        public ColorItem ToColorItem( DrawMLColor c )
        {
            return ViewModel.ToColorItem( c, null );
        }

        public DrawMLColor ToDrawMLColor( ColorItem colorItem)
        {
            return ViewModel.ToDrawMLColor( colorItem );
        }

        public ThemeColorsViewModel ThemeColorsViewModel { get { return ViewModel.ThemeColorsViewModel; } }
    }

    /// <summary>
    /// Editor with no sheet behind it. ShapesSheetEditor always returns null, and TextEditor wraps
    /// this type when no text editor has been set.
    /// </summary>
    public sealed class NullShapeEditor : CommonEditor, ICommonShapeEditor, ICommonTextEditor
    {
        public NullShapeEditor( ShapeFormatViewModel vm )
            : base( vm ) { }

        public ShapesSheetEditor ShapesSheetEditor { get { return null; } }
    }

    /// <summary>
    /// The shape editor's implementer over the sheet (ExcelWindow gives it to ExcelShapeEditor's view model): the engine's
    /// shapes editor of the active sheet.
    /// </summary>
    public sealed class SheetShapeEditor : CommonEditor, ICommonShapeEditor, ICommonTextEditor
    {
        public SheetShapeEditor( ShapeFormatViewModel vm )
            : base( vm ) { }

        /// <summary>
        /// Read from the view model on every access rather than cached, so it follows the active
        /// sheet.
        /// </summary>
        public ShapesSheetEditor ShapesSheetEditor { get { return ViewModel.ShapesSheetEditor; } }
    }


    /// <summary>
    /// The section editors share one pattern. While the selection permits a section, its getter
    /// creates the editor once and returns the cached instance afterwards. When the selection does
    /// not permit it, the getter clears the cache and returns null, so the next permitted read
    /// builds a fresh editor bound to the current selection.
    /// </summary>
    public class ShapeFormatViewModel : ViewModelBase
    {
        public ShapeFormatViewModel( IFileSystem fileSystem )
        {
            this.fileSystem = fileSystem;
        }

        /// <summary>
        /// Handed to both fill view models when they are built.
        /// </summary>
        readonly IFileSystem fileSystem;

        IShapeSheetEdit _shapeSheetEditor;

        /// <summary>
        /// Offered only when the selection can be resized and no chart element is selected.
        /// </summary>
        public IShapeSheetEdit ShapeSheetEditor
        {
            get
            {
                if ( CanChangeShapeSize && !IsChartElementSelected )
                {
                    if ( _shapeSheetEditor == null )
                    {
                        _shapeSheetEditor = new ShapeSheetEditor( this );
                    }
                    return _shapeSheetEditor;
                }
                _shapeSheetEditor = null;
                return null;
            }
        }

        IPictureEdit _pictureEditor;

        /// <summary>
        /// CanCrop already includes CanFormatShape, so this is null whenever shapes cannot be
        /// formatted.
        /// </summary>
        public IPictureEdit PictureEditor
        {
            get
            {
                if ( CanCrop )
                {
                    if ( _pictureEditor == null )
                    {
                        _pictureEditor = new PictureEditor( this );
                    }
                    return _pictureEditor;
                }
                _pictureEditor = null;
                return null;
            }
        }

        ShapeFillViewModel _sideBarShapeFillEditor;

        /// <summary>
        /// On first build this also forwards the solid fill's property changes as side-bar-changed
        /// events and announces the side bar change once.
        /// </summary>
        public ShapeFillViewModel SideBarShapeFillEditor
        {
            get
            {
                if ( CanFormatShape  )
                {
                    if ( _sideBarShapeFillEditor == null )
                    {
                        _sideBarShapeFillEditor = new ShapeFillViewModel( new FillEditor( this ), fileSystem );
                        _sideBarShapeFillEditor.Solid.PropertyChanged += OnShapeFillPropChange;

                        GlobalControlEvents.OnShapeSidebarChanged( this, null );
                    }
                    return _sideBarShapeFillEditor;
                }
                _sideBarShapeFillEditor = null;
                return null;
            }
        }


        /// <summary>
        /// Additionally needs a shape with editable text properties in the selection. Its backing
        /// field is declared below.
        /// </summary>
        public ShapeFillViewModel SideBarShapeTextFillEditor
        {
            get
            {
                if ( CanFormatShape && HasShapeWithEditableTextPropertiesInSelection )
                {
                    if ( _sideBarShapeTextFillEditor == null )
                    {
                        _sideBarShapeTextFillEditor = new ShapeFillViewModel( new TextFillEditor( this ), fileSystem );
                        _sideBarShapeTextFillEditor.Solid.PropertyChanged += OnShapeFillPropChange;

                        GlobalControlEvents.OnShapeSidebarChanged( this, null );
                    }
                    return _sideBarShapeTextFillEditor;
                }
                _sideBarShapeTextFillEditor = null;
                return null;
            }
        }

        ShapeFillViewModel _sideBarShapeTextFillEditor;

        /// <summary>
        /// Unlike text fill, this needs only CanFormatShape. It forwards solid-fill changes the
        /// same way.
        /// </summary>
        public ShapeStrokeViewModel SideBarShapeTextStrokeEditor 
        {
            get 
            {
                if ( CanFormatShape  )
                {
                    if ( _sideBarShapeTextStrokeEditor == null )
                    {
                        _sideBarShapeTextStrokeEditor = new ShapeStrokeViewModel( new TextStrokeEditor( this ) );
                        _sideBarShapeTextStrokeEditor.Solid.PropertyChanged += OnShapeFillPropChange;

                        GlobalControlEvents.OnShapeSidebarChanged( this, null );
                    }
                    return _sideBarShapeTextStrokeEditor;
                }
                _sideBarShapeTextStrokeEditor = null;
                return null;
            }
        }

        ShapeStrokeViewModel _sideBarShapeTextStrokeEditor;

        /// <summary>
        /// Built without any event subscription or side-bar-changed announcement.
        /// </summary>
        public ShapeEffectsViewModel SideBarShapeEffectsEditor
        {
            get
            {
                if ( CanFormatShape )
                {
                    if ( _sideBarShapeEffectsEditor == null )
                    {
                        _sideBarShapeEffectsEditor = new ShapeEffectsViewModel( new EffectsEditor( this ) );
                    }
                    return _sideBarShapeEffectsEditor;
                }
                _sideBarShapeEffectsEditor = null;
                return null;
            }
        }

        ShapeEffectsViewModel _sideBarShapeEffectsEditor;

        /// <summary>
        /// When none has been set, each read builds a new ShapeEditorViewModel over a
        /// NullShapeEditor with every other argument null. Callers therefore never get null, but
        /// separate reads do not share one instance.
        /// </summary>
        public TextEditorViewModel TextEditor { 
            get
            {
                return _textEditor ?? new ShapeEditorViewModel( new NullShapeEditor( this ), null, null, null, null, null, null, null, null,
                    null, null, null, null, null, null, null);
            }

            set
            {
                _textEditor = value;
                OnPropertyChanged( "TextEditor" );
            }
        }

        TextEditorViewModel _textEditor;

        /// <summary>
        /// Passes the sender and arguments through unchanged, so listeners see which solid-fill
        /// view model changed.
        /// </summary>
        private void  OnShapeFillPropChange( object sender, System.ComponentModel.PropertyChangedEventArgs e )
        {
            GlobalControlEvents.OnShapeSidebarChanged( sender, e );
        }

        /// <summary>
        /// Built without any event subscription, like the effects editor.
        /// </summary>
        public ShapeStrokeViewModel SideBarShapeStrokeEditor
        {
            get
            {
                if ( CanFormatShape )
                {
                    if ( _sideBarShapeStrokeEditor == null )
                    {
                        _sideBarShapeStrokeEditor = new ShapeStrokeViewModel( new StrokeEditor( this ) );
                    }
                    return _sideBarShapeStrokeEditor;
                }
                _sideBarShapeStrokeEditor = null;
                return null;
            }
        }

        ShapeStrokeViewModel _sideBarShapeStrokeEditor;

        /// <summary>
        /// Not cached: each read builds a new chart properties view model while only a chart is
        /// selected, and returns null otherwise.
        /// </summary>
        public ChartPropertiesViewModel SideBarChartPropertiesEditor
        {
            get
            {
                if ( ViewModelsFactory.SelectionViewModel.ShapeEditorViewModel.IsOnlyChartSelected )
                {
                    return new ChartPropertiesViewModel( new ChartEditor( this ), ViewModelsFactory.EditCommandFactory() );
                }
                return null;
            }
        }

        public ShapeEditorViewModel ShapeEditorViewModel
        {
            get {  return ViewModelsFactory.SelectionViewModel.ShapeEditorViewModel;  }
        }

        int _selectedSideBarIndex;

        /// <summary>
        /// The setter raises a notification only when the value actually changes, as does
        /// SelectedSideBarIndex.
        /// </summary>
        public ShapeOptions SelectedSideBarTab
        {
            get
            {
                return _selectedSideBarTab;
            }

            set
            {
                if ( value != _selectedSideBarTab )
                {
                    _selectedSideBarTab = value;
                    OnPropertyChanged( "SelectedSideBarTab" );
                }
            }
        }

        public int SelectedSideBarIndex
        {
            get { return _selectedSideBarIndex; }

            set
            {
                if ( value != _selectedSideBarIndex )
                {
                    _selectedSideBarIndex = value;
                    OnPropertyChanged( "SelectedSideBarIndex" );
                }
            }
        }

        ShapeOptions _selectedSideBarTab;

        /// <summary>
        /// Routes removal, font and redraw events to OnObjectChanged. Shutdown removes the same
        /// three handlers, and each Initialize call without a matching Shutdown adds another
        /// subscription.
        /// </summary>
        public void Initialize()
        {
            GlobalControlEvents.ObjectRemoved += OnObjectChanged;
            GlobalControlEvents.ShapeFontChanged += OnObjectChanged;
            GlobalControlEvents.SelectedObjectNeedsRedraw += OnObjectChanged;
        }

        public void Shutdown()
        {
            GlobalControlEvents.ObjectRemoved -= OnObjectChanged;
            GlobalControlEvents.ShapeFontChanged -= OnObjectChanged;
            GlobalControlEvents.SelectedObjectNeedsRedraw -= OnObjectChanged;
        }

        /// <summary>
        /// Drops only the two text editors, then raises their property names so bindings re-read
        /// them and rebuild them for the new text selection.
        /// </summary>
        internal void OnTextSelectionChanged( object sender, System.EventArgs args )
        {
            _sideBarShapeTextStrokeEditor = null;
            _sideBarShapeTextFillEditor = null;
            OnPropertyChanged( "SideBarShapeTextFillEditor" );
            OnPropertyChanged( "SideBarShapeTextStrokeEditor" );
            GlobalControlEvents.OnShapeSidebarChanged( sender, null );
        }

        /// <summary>
        /// The caches are cleared at once, but notifications are posted to the dispatcher at
        /// DataBind priority. Bindings therefore re-read the getters after the current event has
        /// finished, building editors against the selection as it then stands. The text editors are
        /// refreshed through OnTextSelectionChanged with a null sender.
        /// </summary>
        internal void OnObjectChanged( object sender, EventArgs args )
        {
            _sideBarShapeFillEditor = null;
            _sideBarShapeStrokeEditor = null;
            _sideBarShapeEffectsEditor = null;
            _shapeSheetEditor = null;
            _pictureEditor = null;
            _sideBarShapeTextStrokeEditor = null;
            _sideBarShapeTextFillEditor = null;
            Application.Current.Dispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.DataBind, new Action( () =>
            {
                OnPropertyChanged( "ShapeSheetEditor");
                OnPropertyChanged( "PictureEditor" );
                OnPropertyChanged( "SideBarShapeFillEditor" );
                OnPropertyChanged( "SideBarShapeStrokeEditor" );
                OnPropertyChanged( "SideBarShapeEffectsEditor" );
                OnPropertyChanged( "CanCrop" );
                OnTextSelectionChanged( null, null );
                OnPropertyChanged( "ShapePictureSideBarName" );
                OnPropertyChanged( "ShapePictureContextMenuHeader" );
                OnPropertyChanged( "SideBarChartPropertiesEditor" );
            } ) );
        }

        /// <summary>
        /// Does nothing when the selection has no shape editor view model.
        /// </summary>
        private void OnSelectedShapeChanged()
        {
             ViewModelsFactory.SelectionViewModel.ShapeEditorViewModel?.OnShapeChanged();
        }


        public bool SupportsFill
        {
            get {  return true; }
        }

        /// <summary>
        /// Order matters: text editing ends before a shape batch opens. A batch is begun only if
        /// none is already open, so a nested edit joins the existing batch, and the function runs
        /// in either case.
        /// </summary>
        public R BeginChangingShape<R>( Func<R> func )
        {
            if ( IsEditingText )
            {
                StopTextEditing();
            }
            if ( !IsPerformingChanges )
            {
                ViewModelsFactory.SelectionViewModel.ShapeEditorViewModel.BeginChanges();
            }
            return func();
        }

        /// <summary>
        /// Opens text changes without checking for an open batch or active text editing.
        /// </summary>
        public R BeginChangingShapeText<R>( Func<R> func, IShapeEditor textEditor )
        {
            TextEditor.BeginTextChanges( textEditor );
            return func();
        }

        public bool IsEditingText
        {
            get {  return ViewModelsFactory.SelectionViewModel.ShapeEditorViewModel.IsEditingText; }
        }

        public bool IsPerformingChanges
        {
            get { return ViewModelsFactory.SelectionViewModel.ShapeEditorViewModel.IsPerformingChanges; }
        }

        public void CommitChanges()
        {
            ViewModelsFactory.SelectionViewModel.ShapeEditorViewModel.CommitChanges();
        }

        public void StopTextEditing()
        {
            ViewModelsFactory.SelectionViewModel.ShapeEditorViewModel.StopTextEditing();
        }

        public void ChangePicture()
        {
            if ( ChangePictureFile.CanExecute( "", null ) )
                ChangePictureFile.Execute( "", null );
        }

        public ShapesSheetEditor ShapesSheetEditor {
            get {  return ViewModelsFactory.SelectionViewModel.ShapesSheetEditor; }
        }

        /// <summary>
        /// True only when shapes can be formatted and the selection itself can be cropped.
        /// </summary>
        public bool CanCrop
        {
            get {  return CanFormatShape && ViewModelsFactory.SelectionViewModel.ShapeEditorViewModel.CanCrop; }
        }

        public bool CanFormatShape
        {
            get { return ViewModelsFactory.SelectionViewModel.CanFormatShape; }
        }

        /// <summary>
        /// Equal to IsChartElementSelected.
        /// </summary>
        public bool CanFormatChart
        {
            get { return IsChartElementSelected; }
        }

        public bool CanChangeShapeSize
        {
            get { return ViewModelsFactory.SelectionViewModel.CanChangeShapeSize; }
        }

        public bool IsChartElementSelected
        {
            get { return ViewModelsFactory.SelectionViewModel.IsChartElementSelected; }
        }

        private bool HasShapeWithEditableTextPropertiesInSelection {
            get { return ViewModelsFactory.SelectionViewModel.ShapeEditorViewModel.HasShapeWithEditableTextPropertiesInSelection; }
        }

        /// <summary>
        /// Null maps to the shared transparent AutomaticColor. Any other colour is wrapped together
        /// with its Windows colour and the optional tooltip, so ToDrawMLColor can recover the exact
        /// DrawML colour later.
        /// </summary>
        public ColorItem ToColorItem( DrawMLColor c, string toolTip = null )
        {
            if ( c == null )
                return AutomaticColor;

            return new DrawMLColorItem( c, SelectionViewModel.ToWindowsColor( c ), toolTip );

        }

         /// <summary>
         /// Items built by ToColorItem give back their original DrawML colour. Any other item,
         /// including AutomaticColor, is rebuilt from its Color value; AutomaticColor, for example,
         /// yields a DrawML colour made from Transparent.
         /// </summary>
         public DrawMLColor ToDrawMLColor( ColorItem colorItem )
        {
            return ( colorItem as DrawMLColorItem )?.DrawMLColor
                ?? DrawMLColor.createFromColor( colorItem.Color.ToLibraryColor() );
        }


        /// <summary>
        /// A single shared instance, so every null colour maps to the same item.
        /// </summary>
        static readonly ColorItem AutomaticColor = new ColorItem( System.Windows.Media.Colors.Transparent );

        /// <summary>
        /// This getter and the four below each return null when the selection has no sheet editor.
        /// </summary>
        public IShapeEditor getShapeEditor() {
            return ViewModelsFactory.SelectionViewModel.ShapesSheetEditor?.getShapeEditor();
        }

        public IShapeLineEditor getShapeLineEditor() {
            return ViewModelsFactory.SelectionViewModel.ShapesSheetEditor?.getShapeLineEditor();
        }

        public IShapeEffectsEditor getShapeEffectsEditor() {
            return ViewModelsFactory.SelectionViewModel.ShapesSheetEditor?.getShapeEffectsEditor();
        }

        public IShapeEditor getTextFillEditor() {
            return ViewModelsFactory.SelectionViewModel.ShapesSheetEditor?.getTextFillEditor();
        }
        /// <summary>
        /// The text outline maps to the sheet editor's text line fill editor.
        /// </summary>
        public IShapeLineEditor getTextStrokeEditor() {
            return ViewModelsFactory.SelectionViewModel.ShapesSheetEditor?.getTextLineFillEditor();
        }

        public ThemeColorsViewModel ThemeColorsViewModel { get { return ViewModelsFactory.SelectionViewModel.ThemeColorsViewModel; } }

        /// <summary>
        /// Raised with this view model as sender and null arguments.
        /// </summary>
        internal void OnShapeFillColorChanged()
        {
            GlobalControlEvents.OnShapeFillChanged( this, null );
        }

        /// <summary>
        /// The checks run in priority order. A selected chart element gives its own format label,
        /// and a chart alone gives the chart area label, both with "..." removed. Otherwise the
        /// result is the shape title unless the selection holds a picture, which gives the picture
        /// title.
        /// </summary>
        public string ShapePictureSideBarName
        {
            get
            {
                var selection = ViewModelsFactory.SelectionViewModel;

                if ( selection.IsChartElementSelected )
                    return ChartPropertiesViewModel.GetChartFormatElementString(
                        selection.ExcelShapeEditorViewModel.GetChartElementId())
                        .Replace("...", "");
                if ( selection.ExcelShapeEditorViewModel.IsOnlyChartSelected )
                    return OfficeStrings.FormatChartArea.Replace("...", "");

                if ( !selection.ExcelShapeEditorViewModel.HasPictureInSelection() )
                    return OfficeStrings.FormatShape_Title;

                return OfficeStrings.FormatPicture_Title;
            }
        }

        /// <summary>
        /// Chooses the picture wording only when the selection holds a picture.
        /// </summary>
        public string ShapePictureContextMenuHeader
        {
            get
            {
                if ( !ViewModelsFactory.SelectionViewModel.ExcelShapeEditorViewModel.HasPictureInSelection() )
                    return OfficeStrings.miOpenFormatShapeContextMenu;

                return OfficeStrings.miOpenFormatShapeContextMenuPicture;
            }
        }



    }
}
