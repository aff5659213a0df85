/*
 * Base for progress dialogs. It holds the bound title, text, percentage and indeterminate flag,
 * and routes the Cancel command to a virtual Cancel that does nothing until a subclass overrides
 * it.
 */
using QuareFen.Framework.Wpf.DialogService;
using Prism.Commands;
using System;
using System.Windows.Input;

namespace MiraLor.Controls.Dialogs.ViewModels
{
    public class ProgressViewModelBase : DialogAware
    {
        private int progress;

        private string text;

        private bool isIndeterminate;

        private string title;

        public ProgressViewModelBase()
        {
            CancelCommand = new DelegateCommand(Cancel);
        }

        public ICommand CancelCommand { get; }

        /// <summary>
        /// The value is stored and raised as given, with no clamping, and only subclasses may set
        /// it.
        /// </summary>
        public int Progress
        {
            get => progress;
            protected set => SetProperty(ref progress, value);
        }

        public bool IsIndeterminate
        {
            get => isIndeterminate;
            protected set => SetProperty(ref isIndeterminate, value);
        }

        public string Title
        {
            get => title;
            protected set => SetProperty(ref title, value);
        }

        public string Text
        {
            get => text;
            set => SetProperty(ref text, value);
        }

        protected virtual void Cancel() { }
    }
}
