using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using MiraLor;
using quarefen.wordbe;

namespace WordApp.BaseWordView
{
    /// <summary>How the document's tracked changes are shown (the Review tab's four modes).</summary>
    public enum RevisionVisualizationMode
    {
        SimpleMarkup,
        EntireText,
        Original,
        Final
    }

    /// <summary>
    /// The editing commands of a presentation's editor (the engine's EditorView): how its tracked
    /// changes are shown, and the Home tab's paste, format painter, font, size and styles. A command
    /// that changes the text runs while the document allows a change.
    /// </summary>
    public class WordDocumentEditorCommands : INotifyPropertyChanged
    {
        /// <summary>The format painter's parameter that keeps it on for every next selection (a double click).</summary>
        public const string KeepFormatPaste = "KeepFormatPaste";

        private readonly WordBasePresenterViewModel presenter;
        private RevisionVisualizationMode revisionMode = RevisionVisualizationMode.SimpleMarkup;
        private bool isFormatPainterActive;
        private List<StyleListItem> styles = new List<StyleListItem>();
        private StyleListItem selectedStyle;

        public WordDocumentEditorCommands(WordBasePresenterViewModel presenter)
        {
            this.presenter = presenter;
            PasteCommand = new DelegateCommand(parameter => Change(editor => editor.paste(parameter as string ?? string.Empty)),
                parameter => CanChange() && presenter.Editor.canPaste(parameter as string ?? string.Empty));
            FormatPainterCommand = new DelegateCommand(ToggleFormatPainter, parameter => CanChange());
            FontNameCommand = new DelegateCommand(parameter => Change(editor => editor.setFontName(parameter.ToString())),
                parameter => parameter != null && CanChange());
            FontSizeCommand = new DelegateCommand(parameter => Change(editor => editor.setFontSize(float.Parse(parameter.ToString(), CultureInfo.CurrentCulture))),
                parameter => float.TryParse(parameter?.ToString(), NumberStyles.Float, CultureInfo.CurrentCulture, out float size) && size > 0 && CanChange());
            ApplyStyleCommand = new DelegateCommand(ApplyStyle, parameter => CanChange());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public RevisionVisualizationMode RevisionMode
        {
            get => revisionMode;
            private set
            {
                if (revisionMode != value)
                {
                    revisionMode = value;
                    presenter.ChangeView(editor => editor.setRevisionsVisualizationMode((int)value));
                    Notify(nameof(RevisionMode));
                }
            }
        }

        /// <summary>Pastes the clipboard; its parameter names how (empty: the editor's default).</summary>
        public DelegateCommand PasteCommand { get; }

        /// <summary>Turns the format painter on (for every next selection with KeepFormatPaste) or off.</summary>
        public DelegateCommand FormatPainterCommand { get; }

        /// <summary>Sets the selection's font: the chosen family (or its name).</summary>
        public DelegateCommand FontNameCommand { get; }

        /// <summary>Sets the selection's font size in points, as chosen or typed.</summary>
        public DelegateCommand FontSizeCommand { get; }

        /// <summary>
        /// Applies the chosen style (a StyleListItem) to the selection when it is not the selection's style
        /// already, or always when wrapped in a ForceStyleChangedCommandParameterWrapper.
        /// </summary>
        public DelegateCommand ApplyStyleCommand { get; }

        public bool IsFormatPainterActive
        {
            get => isFormatPainterActive;
            set
            {
                if (isFormatPainterActive != value)
                {
                    isFormatPainterActive = value;
                    Notify(nameof(IsFormatPainterActive));
                }
            }
        }

        /// <summary>The document's styles, as the engine lists them.</summary>
        public List<StyleListItem> Styles
        {
            get => styles;
            private set
            {
                styles = value;
                Notify(nameof(Styles));
            }
        }

        /// <summary>The style of the selection.</summary>
        public StyleListItem SelectedStyle
        {
            get => selectedStyle;
            set
            {
                if (selectedStyle != value)
                {
                    selectedStyle = value;
                    Notify(nameof(SelectedStyle));
                }
            }
        }

        public void ReviewRevisionEntireText() => RevisionMode = RevisionVisualizationMode.EntireText;

        public void ReviewRevisionSimpleMarkup() => RevisionMode = RevisionVisualizationMode.SimpleMarkup;

        public void ReviewRevisionOriginal() => RevisionMode = RevisionVisualizationMode.Original;

        public void ReviewRevisionFinal() => RevisionMode = RevisionVisualizationMode.Final;

        /// <summary>Reads the editor's state again (its styles, the selection's style, the format painter) and asks the commands again.</summary>
        internal void Refresh()
        {
            EditorView editor = presenter.Editor;
            if (editor == null)
            {
                Styles = new List<StyleListItem>();
                SelectedStyle = null;
                IsFormatPainterActive = false;
            }
            else
            {
                var names = new List<StyleListItem>();
                for (int i = 0; i < editor.getStylesCount(); i++)
                {
                    names.Add(new StyleListItem(editor.getStyleName(i)));
                }
                if (names.Count != styles.Count || names.Exists(name => !styles.Exists(style => style.Name == name.Name)))
                {
                    Styles = names;
                }
                string current = editor.getCurrentStyleName();
                SelectedStyle = styles.Find(style => style.Name == current);
                IsFormatPainterActive = editor.isFormatPainterActive();
                editor.setRevisionsVisualizationMode((int)revisionMode);
            }

            PasteCommand.RaiseCanExecuteChanged();
            FormatPainterCommand.RaiseCanExecuteChanged();
            FontNameCommand.RaiseCanExecuteChanged();
            FontSizeCommand.RaiseCanExecuteChanged();
            ApplyStyleCommand.RaiseCanExecuteChanged();
        }

        private bool CanChange() => presenter.Editor != null && presenter.DocumentViewModel.CanExecuteCommandWithFlags(CommandTypeFlags.ChangeCommand);

        private void Change(Action<EditorView> change) => presenter.Change(change);

        private void ToggleFormatPainter(object parameter)
        {
            EditorView editor = presenter.Editor;
            if (editor == null)
                return;

            if (Equals(parameter, KeepFormatPaste) || !editor.isFormatPainterActive())
                editor.startFormatPainter(Equals(parameter, KeepFormatPaste));
            else
                editor.stopFormatPainter();
            IsFormatPainterActive = editor.isFormatPainterActive();
        }

        private void ApplyStyle(object parameter)
        {
            bool force = parameter is ForceStyleChangedCommandParameterWrapper;
            StyleListItem style = (force ? ((ForceStyleChangedCommandParameterWrapper)parameter).Parameter : parameter) as StyleListItem;
            if (style != null && (force || style.Name != presenter.Editor?.getCurrentStyleName()))
            {
                Change(editor => editor.applyStyle(style.Name));
            }
        }

        private void Notify(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
