/*
 * Bundles the inputs for one XPS write: target file name, fixed document sources, print queue and
 * ticket, and a TaskCompletionSource<bool> for the print-pages task.
 */
using System.Printing;
using System.Threading.Tasks;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;

namespace MiraLor.Printing
{
    /// <summary>
    /// As a struct with public fields it is copied on assignment, while the objects it references,
    /// such as PrintPagesTask, stay shared between copies.
    /// </summary>
    public struct XpsDocumentWriterData
    {
        public string FileName;
        public FixedDocumentSequence FixedDocumentSequence;
        public TaskCompletionSource<bool> PrintPagesTask;
        public XpsDocument DocPrint;
        public FixedDocument FixedDoc;
        public PrintQueue PrintQueue;
        public PrintTicket PrintTicket;
    }
}
