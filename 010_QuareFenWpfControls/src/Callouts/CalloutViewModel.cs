/*
 * A bindable state holder for one callout, keyed by an immutable Id. It raises Closed whenever
 * IsOpen changes from true to false, and exposes a CloseCommand that closes it gracefully.
 */
using System;
using Prism.Commands;
using Prism.Mvvm;

namespace QuareFen.Wpf.Controls.Callouts
{
    public class CalloutViewModel : BindableBase
    {
        private bool isOpen;
        private bool isClosedGracefully;

        public CalloutViewModel(string id)
        {
            Id = id;
            CloseCommand = new DelegateCommand(Close);
        }

        public event EventHandler<EventArgs> Closed;

        public string Id { get; }

        public DelegateCommand CloseCommand { get; set; }

        public bool IsOpen
        {
            get => isOpen;
            set
            {
                if (isOpen != value)
                {
                    // Records the old value so that Closed fires only on an open-to-closed change,
                    // after PropertyChanged; assigning the current value again does nothing.
                    var closing = isOpen;
                    isOpen = value;
                    RaisePropertyChanged("IsOpen");
                    if (closing && !IsOpen)
                    {
                        Closed?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }

        public bool IsClosedGracefully
        {
            get => isClosedGracefully;
            set => SetProperty(ref isClosedGracefully, value);
        }

        private void Close()
        {
            // The order matters here: Closed handlers run inside this assignment, before
            // IsClosedGracefully becomes true, so they still read its earlier value.
            IsOpen = false;
            IsClosedGracefully = true;
        }
    }
}
