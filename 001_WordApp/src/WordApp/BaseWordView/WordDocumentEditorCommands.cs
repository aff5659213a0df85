using System.ComponentModel;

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
    /// The editing commands of the document's active editor: here, the choice of how its tracked
    /// changes are shown.
    /// </summary>
    public class WordDocumentEditorCommands : INotifyPropertyChanged
    {
        private RevisionVisualizationMode revisionMode = RevisionVisualizationMode.SimpleMarkup;

        public event PropertyChangedEventHandler PropertyChanged;

        public RevisionVisualizationMode RevisionMode
        {
            get => revisionMode;
            private set
            {
                if (revisionMode != value)
                {
                    revisionMode = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RevisionMode)));
                }
            }
        }

        public void ReviewRevisionEntireText() => RevisionMode = RevisionVisualizationMode.EntireText;

        public void ReviewRevisionSimpleMarkup() => RevisionMode = RevisionVisualizationMode.SimpleMarkup;

        public void ReviewRevisionOriginal() => RevisionMode = RevisionVisualizationMode.Original;

        public void ReviewRevisionFinal() => RevisionMode = RevisionVisualizationMode.Final;
    }
}
