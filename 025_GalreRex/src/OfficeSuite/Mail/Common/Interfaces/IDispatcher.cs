/*
 * Abstracts a thread dispatcher: queue a callback, optionally with a priority, and check or verify
 * whether the caller has access.
 */
using System;
using System.Threading.Tasks;

using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.Common.Interfaces
{
    public interface IDispatcher
    {
        Task InvokeAsync(Action callback);

        Task InvokeAsync(Action callback, DispatcherPriority priority);

        bool CheckAccess();

        void VerifyAccess();
    }
}
