/*
 * Adds comment-specific command bindings on top of the base sub-document bindings. When editor
 * commands exist, it wires comment navigation and deletion and binds picture and shape insertion
 * to disabled handlers.
 */
namespace WordApp.BaseWordView {
	using System;

using WordApp.PageView;

  internal class CommentSubDocumentCommands : SubDocumentCommands {

    protected override void SetupBindings() {
      base.SetupBindings();

      // Without editor commands no extra bindings are made; the delete binding below reads its
      // handler from that object.
      if (ViewModel.DocumentEditorCommands != null) {
        WordPagesViewModel pagesViewModel = ViewModel.DocumentViewModel.PagesViewModel;
        WordDocumentViewModel documentViewModel = pagesViewModel.DocumentViewModel;
        // Next and previous navigation take HasComments as their enabling condition and are read
        // commands, while delete is a change command with no condition.
        this.BindEditingCommand(WordCommands.ReviewNextCommentBalloon, new Action(pagesViewModel.GoToNextComment), documentViewModel.HasComments, CommandTypeFlags.ReadCommand);
        this.BindEditingCommand(WordCommands.ReviewPrevCommentBalloon, new Action(pagesViewModel.GoToPrevComment), documentViewModel.HasComments, CommandTypeFlags.ReadCommand);
        this.BindEditingCommand(WordCommands.ReviewDeleteCommentBalloon, new Action(ViewModel.DocumentEditorCommands.DoDeleteComment), CommandTypeFlags.ChangeCommand);

        // Insertion of pictures, online pictures and shapes gets disabled handlers here.
        BindEditingCommand(WordCommands.InsertPicture, DisabledCommand, DisableCommand, CommandTypeFlags.ChangeCommand);
        BindEditingCommand(WordCommands.InsertOnlinePicture, DisabledCommand, DisableCommand, CommandTypeFlags.ChangeCommand);
        BindEditingCommand(WordCommands.InsertShape, DisabledCommand, DisableCommand, CommandTypeFlags.ChangeCommand);
      }
    }
	}
}
