/*
 * Edits a cell comment as a WPF FlowDocument. The constructor builds an optional semibold author
 * paragraph, with its flow direction chosen from the author text, followed by the body paragraph.
 * ApplyCommand takes the edited document back to plain text, strips the author prefix and a
 * trailing line break, and writes the text to the cell, keeping the author as metadata only when
 * the text still begins with it. It then raises the active-cell-comment-changed event.
 */
using ExcelLibInterop;
using MiraLor;
using Spreadsheet.EventSources;
using Spreadsheet.Utils;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;

namespace Spreadsheet.ViewModels
{
    internal class CommentEditViewModel : INotifyPropertyChanged
    {
        private const double FontSize = 13.0;

        private CellAddress cell;

        private string author;

        private FlowDocument commentContent;

        private DelegateCommand command;

        internal CommentEditViewModel(string author, string body, CellAddress cell)
        {
            this.cell = cell;
            this.author = author;

            this.commentContent = new FlowDocument();

            if (!string.IsNullOrEmpty(this.author))
            {
                Paragraph p = new Paragraph();
                Run r = new Run(author);
                // Right-to-left is chosen when the author text starts with RTL characters, so such
                // names display in the correct direction.
                r.FlowDirection = ExcelUtils.startsWithRTL(this.author) ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
                p.Inlines.Add(r);
                p.FontWeight = FontWeights.SemiBold;
                p.FontSize = FontSize;
                // Line height is set only when an author paragraph is added.
                this.commentContent.LineHeight = 1;
                this.commentContent.Blocks.Add(p);
            }

            Paragraph p1 = new Paragraph();
            p1.FontWeight = FontWeights.Regular;
            p1.FontSize = FontSize;

            var textBody = body;
            if (!string.IsNullOrEmpty(textBody))
            {
                // Only one leading line break is removed, CRLF taken before a bare LF, so a body
                // that started on the line after the author does not open with an empty line.
                if (textBody.StartsWith("\r\n"))
                {
                    textBody = textBody.Substring(2);
                }
                else if (textBody.StartsWith("\n"))
                {
                    textBody = textBody.Substring(1);
                }
            }

            // A null body becomes an empty paragraph, so the document always has a body paragraph
            // to edit.
            p1.Inlines.Add(textBody ?? string.Empty);
            this.commentContent.Blocks.Add(p1);
        }

        public FlowDocument CommentContent
        {
            get { return this.commentContent; }
            set
            {
                if (value != this.commentContent)
                {
                    this.commentContent = value;
                    this.RaisePropertyChanged("CommentContent");
                }
            }
        }

        public DelegateCommand ApplyCommand
        {
            get
            {
                // Created once and cached; the argument is cast to FlowDocument, and a null
                // argument is ignored by ApplyDocument.
                return this.command ?? (this.command = new DelegateCommand(p => this.ApplyDocument((FlowDocument)p)));
            }
        }

        /// <summary>
        /// Example with author "Author" and body "Hi", paragraphs joined by CRLF:
        /// "Author\r\nHi\r\n" loses the prefix to give "\r\nHi\r\n", then the trailing CRLF to give
        /// "\r\nHi". That is the leading break the constructor strips on the next load.
        /// </summary>
        private void ApplyDocument(FlowDocument p)
        {
            if (p != null)
            {
                TextRange t = new TextRange(p.ContentStart, p.ContentEnd);
                string text = t.Text;

                bool addAuthorAsMetaData = false;
                // If the user edited the author text, the prefix no longer matches; the whole text
                // is kept as the body and an empty author is stored.
                if (!string.IsNullOrEmpty(this.author) && text.StartsWith(this.author))
                {
                    text = text.Remove(0, this.author.Length);
                    addAuthorAsMetaData = true;
                }

                // Only one trailing CRLF is removed, so blank lines the user deliberately left at
                // the end are kept.
                if (text.EndsWith("\r\n"))
                {
                    text = text.Remove(text.Length - 2, 2);
                }

                ExcelLib.SetComment(this.cell, text, addAuthorAsMetaData ? this.author : string.Empty);
                GlobalControlEvents.OnActiveCellCommentChanged(this, System.EventArgs.Empty);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
