using QuareFen.Core.Contracts;

namespace QuareFen.Windows;

/// <summary>
/// The workflow that runs while the application starts.
/// </summary>
public interface IStartupPipeline : IWorkflow
{
}

public interface IStartupStep : IWorkflowStep
{
}
