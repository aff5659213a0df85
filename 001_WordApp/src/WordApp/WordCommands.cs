namespace WordApp
{
    using System.Windows.Input;
    using MiraLor.ResourceManagement;

    /// <summary>
    /// The word processor's command identifiers, in the form that 104's CodeGenerator gives an application's
    /// "#name#Commands" class: each command is created on first use by OfficeCommandsBase.EnsureCommand and found by
    /// its property name. Only the commands that the word processor's views and rulers bind or execute are here.
    /// </summary>
    public partial class WordCommands : OfficeCommandsBase
    {
        public static RoutedCommand ToggleCommentsSidebar { get { return EnsureCommand(); } }
        public static RoutedCommand WordInsertComment { get { return EnsureCommand(); } }
        public static RoutedCommand WebView { get { return EnsureCommand(); } }

        public static RoutedCommand ReviewRevisionEntireText { get { return EnsureCommand(); } }
        public static RoutedCommand ReviewRevisionOriginal { get { return EnsureCommand(); } }
        public static RoutedCommand ReviewRevisionFinal { get { return EnsureCommand(); } }
        public static RoutedCommand ReviewRevisionSimpleMarkup { get { return EnsureCommand(); } }
        public static RoutedCommand ReviewNextCommentBalloon { get { return EnsureCommand(); } }
        public static RoutedCommand ReviewPrevCommentBalloon { get { return EnsureCommand(); } }
        public static RoutedCommand ReviewDeleteCommentBalloon { get { return EnsureCommand(); } }

        public static RoutedCommand InsertPicture { get { return EnsureCommand(); } }
        public static RoutedCommand InsertOnlinePicture { get { return EnsureCommand(); } }
        public static RoutedCommand InsertShape { get { return EnsureCommand(); } }

        public static RoutedCommand ColumnEditDialog { get { return EnsureCommand(); } }
        public static RoutedCommand OpenParagraphDialog { get { return EnsureCommand(); } }
        public static RoutedCommand OpenPageSetupDialogContextMenu { get { return EnsureCommand(); } }

        public override string ApplicationCommandsName => "Word";

        /// <summary>
        /// Where the code generator writes this class, beside this file.
        /// </summary>
        public override string CodeFilePrefix => "WordCommands";

        /// <summary>
        /// No descriptor is added: the word processor's control resources are in no part.
        /// </summary>
        public override void InitializeCommandDescriptors()
        {
        }
    }
}
