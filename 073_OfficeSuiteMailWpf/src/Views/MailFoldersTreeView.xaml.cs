/*
 * Code-behind for the mail folder tree: it adds a paste-messages command and, on Loaded, forwards
 * the main window's shared commands to this view's own commands and those of the inner tree
 * control. The constructor creates the paste command and subscribes to tree selection changes.
 * Each selection change makes paste, rename and both delete commands re-check whether they can
 * run. Paste applies only when the selected item is a MailAccountItemNode that reports it can take
 * messages. HandleMessagesCopied lets outside code refresh that check.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using OfficeSuite.Mail.Wpf.Controls.TreeView;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.Commands;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using OfficeSuite.Organizer.Wpf.Core;
using Prism.Commands;

namespace OfficeSuite.Mail.Wpf.Views
{
    /// <summary>
    /// Interaction logic for MailFoldersTreeView.xaml
    /// </summary>
    public partial class MailFoldersTreeView : TreeViewControl
    {

        protected DelegateCommand PasteMessagesCommand
        {
            get;
            set;
        }

        public MailFoldersTreeView()
        {
            InitializeComponent();

            Loaded += OnLoaded;

            PasteMessagesCommand = new DelegateCommand(ExecutePasteMessages, CanExecutePasteMessages);
            treeView.SelectionChanged += TreeViewOnSelectionChanged;
            Initialize();
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            var mainWindowCommands = WindowCommandsProvider.GetCommands(this);

            if (mainWindowCommands != null)
            {
                MailFoldersTreeViewModel viewModel = DataContext as MailFoldersTreeViewModel;
                // Loaded can fire again when the control is re-added to the visual tree, so
                // earlier bindings for this view are cleared before being made again.
                CompositeCommandBindings.Clear(this);

                // The NewMail binding uses the view model taken from DataContext at load time and
                // keeps it until the next Loaded.
                CompositeCommandBindings.Bind(this, mainWindowCommands.NewMail,
                    () => viewModel.NewMailCommand, viewModel.NewMailCommand);

                CompositeCommandBindings.Bind(this, mainWindowCommands.PasteMessages,
                    () => PasteMessagesCommand, PasteMessagesCommand);

                // The ribbon's folder buttons act on the tree's selected folder.
                CompositeCommandBindings.Bind(this, mainWindowCommands.NewMailFolder, () => treeView.NewFolderCommand, treeView.NewFolderCommand);
                CompositeCommandBindings.Bind(this, mainWindowCommands.RenameMailFolder, () => treeView.RenameCommand, treeView.RenameCommand);
                CompositeCommandBindings.Bind(this, mainWindowCommands.DeleteFolder, () => treeView.DeleteFolderCommand, treeView.DeleteFolderCommand);
                CompositeCommandBindings.Bind(this, mainWindowCommands.PermanentDeleteFolder, () => treeView.DeleteFolderPermanentlyCommand, treeView.DeleteFolderPermanentlyCommand);
            }
        }

        private void TreeViewOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PasteMessagesCommand.RaiseCanExecuteChanged();
            treeView.RenameCommand.RaiseCanExecuteChanged();
            treeView.DeleteFolderCommand.RaiseCanExecuteChanged();
            treeView.DeleteFolderPermanentlyCommand.RaiseCanExecuteChanged();
        }

        private bool CanExecutePasteMessages()
        {
            MailAccountItemNode node = treeView.SelectedItem as MailAccountItemNode;

            // With nothing selected, or a selected item of another node type, paste is disabled.
            return node != null && node.CanPasteMessages();
        }

        private void ExecutePasteMessages()
        {
            MailAccountItemNode node = treeView.SelectedItem as MailAccountItemNode;

            // Repeats the CanExecute check, so an Execute call made while paste is not allowed
            // does nothing.
            if (node != null)
            {
                node.PasteMessages();
            }
        }

        /// <summary>
        /// Gives the base class access to the tree control declared in this view's XAML.
        /// </summary>
        protected override AccountItemsTreeView TreeView { get { return treeView; } }

        /// <summary>
        /// A copy does not change the tree selection, so without this call the paste command would
        /// keep its previous enabled state.
        /// </summary>
        public void HandleMessagesCopied()
        {
            PasteMessagesCommand.RaiseCanExecuteChanged();
        }
    }
}
