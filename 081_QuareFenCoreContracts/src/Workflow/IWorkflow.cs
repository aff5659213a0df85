using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Core.Contracts
{
    /// <summary>
    /// Runs its steps one after the other on a shared context.
    /// </summary>
    public interface IWorkflow
    {
        Task RunAsync(IWorkflowContext context, CancellationToken cancellationToken);
    }

    public interface IWorkflowStep
    {
        string Name { get; }

        Task ExecuteAsync(IWorkflowContext context, CancellationToken cancellationToken);
    }

    /// <summary>
    /// Values that the steps of one run hand on to each other, by key.
    /// </summary>
    public interface IWorkflowContext
    {
        void Set<T>(string key, T value);

        bool TryGet<T>(string key, out T value);
    }
}
