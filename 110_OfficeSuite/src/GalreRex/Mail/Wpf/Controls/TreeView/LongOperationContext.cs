/*
 * Groups a running Task with the CancellationTokenSource that can cancel it and an item count.
 */
using System.Threading;
using System.Threading.Tasks;

namespace GalreRex.Mail.Wpf.Controls.TreeView {
    public class LongOperationContext {
        public Task              Task                { get; set; }
        public CancellationTokenSource CancellationTokenSource { get; set; }
        public int               NumberOfItems       { get; set; }
    }
}
