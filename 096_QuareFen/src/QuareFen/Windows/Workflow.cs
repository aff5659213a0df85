/*
 * Runs a sequence of workflow steps in order against a shared context, creating each step from its
 * factory only when its turn comes. Cancellation is checked before each step. Any exception from a
 * factory or a step is logged and rethrown, which stops the run. Timestamps since process start
 * are recorded at the start, after each successful step and at the end, and a background task logs
 * them with per-step differences.
 */
using QuareFen.Core.Contracts;
using QuareFen.Configuration;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Diagnostics;

namespace QuareFen.Windows;

public class Workflow : IWorkflow
{
    private readonly string tag;
    private readonly IEnumerable<Func<IWorkflowStep>> workflowStepsFactories;
    private readonly ILogger logger;
    /// <summary>
    /// Entries are only added, never cleared, so a second RunAsync on the same instance logs the
    /// earlier run's entries too.
    /// </summary>
    private readonly List<KeyValuePair<string, TimeSpan>> executionStepInfos = [];

    public Workflow(string tag, IEnumerable<Func<IWorkflowStep>> workflowStepsFactories, ILogger logger)
    {
        this.tag = tag;
        this.workflowStepsFactories = workflowStepsFactories;
        this.logger = logger;
    }

    public async Task RunAsync(IWorkflowContext context, CancellationToken cancellationToken)
    {
        this.logger.LogInfo($"Workflow '{this.tag}' execution started...");
        
        try
        {
            RecordStepExecution("WorkflowStart");
            
            foreach (var stepFactory in this.workflowStepsFactories)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    this.logger.LogWarn($"Workflow '{this.tag}' was cancelled. Halting execution.");
                    // The check comes before the factory call, so a step that is already running
                    // stops only through its own use of the token.
                    cancellationToken.ThrowIfCancellationRequested();
                }

                IWorkflowStep step;
                try
                {
                    step = stepFactory.Invoke();
                }
                catch (Exception ex)
                {
                    this.logger.LogError("A critical error occurred during workflow step factory invocation. Halting execution.", ex);
                    throw; 
                }

                this.logger.LogInfo($"Executing step: {step.Name}");

                try
                {
                    await step.ExecuteAsync(context, cancellationToken);
                    // A step that throws is not recorded, so its time shows up in the WorkflowEnd
                    // difference.
                    RecordStepExecution(step.Name);
                }
                catch (Exception ex)
                {
                    this.logger.LogError($"A critical error occurred during execution workflow step '{step.Name}'. Halting execution.", ex);
                    throw;
                }
            }

            this.logger.LogInfo($"Workflow '{this.tag}' completed successfully.");
        }
        finally
        {
            RecordStepExecution("WorkflowEnd");
            
            // The summary is written on the thread pool, and RunAsync doesn't await it.
            Task.Run(WriteExecutionStepInfos).Forget(this.logger); 
        }
    }
    
    private void RecordStepExecution(string stepName)
    {
        this.executionStepInfos.Add(new KeyValuePair<string, TimeSpan>(stepName, ProcessStartupInfo.TimeSinceProcessStart));
    }

    private void WriteExecutionStepInfos()
    {
        logger.LogInfo($"======= {tag} - Executed Workflow Steps Info ========");

        // Starting from zero makes the first difference equal its absolute time. For example, with
        // WorkflowStart at 120ms and a step at 450ms, the step's line shows timediff 330ms.
        var previousStepTotalTime = TimeSpan.Zero;
        foreach (var executionStepInfo in executionStepInfos)
        {
            var currentStepTotalTime = executionStepInfo.Value;
            logger.LogInfo($"{executionStepInfo.Key} {(int)currentStepTotalTime.TotalMilliseconds}ms (timediff: {(int)(currentStepTotalTime - previousStepTotalTime).TotalMilliseconds}ms)");
            previousStepTotalTime = currentStepTotalTime;
        }

        logger.LogInfo("=====================================================");
    }
}
