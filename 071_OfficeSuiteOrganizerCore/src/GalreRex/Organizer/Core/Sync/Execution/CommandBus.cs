using OfficeSuite.Framework;
using System;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Data;
using OfficeSuite.Organizer.Core.Threading;

namespace OfficeSuite.Organizer.Core.Sync.Execution;

/// <summary>
/// Runs each command through the one handler type mapped to its command type and resolved from the
/// service provider. Lookup is by the generic type argument, so a derived command passed as its
/// base type gets the base type's handler.
/// </summary>
public class CommandBus : ICommandBus
{
  /// <summary>
  /// <para>
  /// Container that contains a mapping between command and command handler implementations.
  /// </para>
  /// </summary>
  /// <remarks>
  /// <para>
  /// An <see cref="ICommand"/> instance for this library is associated with one instance of <see cref="ICommandHandler"/> or
  /// one instance of <see cref="ICommandHandler{TCommand,TResult}"/>.
  /// This container stores a mapping between a <see cref="Type"/> and a <see cref="Type"/>. The key is a <see cref="Type"/>
  /// that implements the <see cref="ICommand"/> or the <see cref="ICommand{TResult}"/> interfaces, the value is a <see cref="Type"/>
  /// that implements <see cref="ICommandHandler"/> or the <see cref="ICommandHandler{TCommand,TResult}"/> interfaces.</para>
  /// </remarks>
  private readonly ICommandHandlerMapProvider commandHandlerMapContainer;

  /// <summary>
  /// The service provider instance used to resolve dependencies to command handler instances.
  /// </summary>
  private readonly OfficeSuite.DependencyInjection.IServiceProvider serviceProvider;

  /// <summary>
  /// The logger.
  /// </summary>
  private readonly Framework.ILogger logger;

  /// <summary>
  /// Creates a new instance of <see cref="CommandBus"/>.
  /// </summary>
  /// <param name="commandHandlerMapProvider">
  /// <para>An <see cref="ICommandHandlerMapProvider"/> instance that provides access
  /// to the command and command handlers mapping.</para>
  /// </param>
  /// <param name="serviceProvider">
  /// <para>A service provider used to resolve dependencies to
  /// command handlers.</para>
  /// </param>
  public CommandBus(ICommandHandlerMapProvider commandHandlerMapProvider, OfficeSuite.DependencyInjection.IServiceProvider serviceProvider, Framework.ILogger logger)
  {
    this.commandHandlerMapContainer = commandHandlerMapProvider;
    this.serviceProvider = serviceProvider;
    this.logger = logger;
  }

  /// <summary>
  /// <para>
  /// Returns an instance of <see cref="ICommandHandler"/> or <see cref="ICommandHandler{TCommand,TResult}"/> that can be used
  /// to execute the given <see cref="ICommand"/> or <see cref="ICommand{TResult}"/>.
  /// </para>
  /// </summary>
  /// <typeparam name="TCommandHandler">
  /// The type of the <see cref="ICommandHandler"/> or the <see cref="ICommandHandler{TCommand,TResult}"/> that is used to execute the
  /// <see cref="ICommand"/> or <see cref="ICommand{TResult}"/>.
  /// </typeparam>
  /// <typeparam name="TCommand">
  /// Type of the command.
  /// </typeparam>
  private TCommandHandler GetCommandHandler<TCommandHandler, TCommand>()
    where TCommandHandler : class, ICommandHandler
  {
    // Keyed on typeof(TCommand), the compile-time type argument, not command.GetType().
    var commandHandlerType = this.commandHandlerMapContainer.GetHandlerForCommand(typeof(TCommand));
    if (commandHandlerType == null)
    {
      // A missing registration is logged and then thrown as InvalidOperationException rather than
      // returned as null.
      logger.LogError($"No command handler registration was found for command {typeof(TCommand)}");
      throw new InvalidOperationException($"No Command handler registration found for Command {typeof(TCommand).Name}.");
    }

    // The 'as' cast turns two cases into null: the provider returns nothing, or it returns an
    // object that does not implement the requested handler interface. An example of the second is
    // a result-returning command mapped to a handler without a result.
    var commandHandler = this.serviceProvider.GetService(commandHandlerType) as TCommandHandler;
    if (commandHandler == null)
    {
      logger.LogError($"The command handler registration for command {typeof(TCommand)} could not be casted. The requested command handler type is {typeof(TCommandHandler)}. The command handler type is {commandHandlerType}.");
      throw new InvalidOperationException($"The command handler registration for command {typeof(TCommand)} could not be casted. The requested command handler type is {typeof(TCommandHandler)}. The command handler type is {commandHandlerType}.");
    }
    return commandHandler;
  }

  #region ICommandBus Members

  /// <summary>
  /// Executes a command and returns a result.
  /// </summary>
  /// <param name="command">
  /// <para>The <see cref="ICommand{TResult}"/> to execute. Cannot be null.</para>
  /// </param>
  /// <typeparam name="TCommand">
  /// The type of the <see cref="ICommand{TResult}"/> to execute.
  /// </typeparam>
  /// <typeparam name="TResult">
  /// The type of the command result.
  /// </typeparam>
  /// <returns>
  /// Returns a <see cref="Task"/> containing the command result upon completion.
  /// </returns>
  /// <exception cref="ArgumentNullException">
  /// <paramref name="command"/> is null.
  /// </exception>
  /// <exception cref="InvalidOperationException">
  /// No usable command handler is registered for <paramref name="command"/>.
  /// </exception>
  [System.Diagnostics.DebuggerStepThrough]
  public Task<TResult> Execute<TCommand, TContext, TResult>(TCommand command, TContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken) where TCommand : ICommand<TResult>
  {
    // Validate parameter
    if (command is null)
    {
      // Argument and lookup errors throw directly from this call instead of faulting the returned
      // Task.
      throw new ArgumentNullException(nameof(command));
    }

    // Ask for the handler and execute it
    var commandHandler = GetCommandHandler<ICommandHandler<TCommand, TContext, TResult>, TCommand>();
    // The handler's Task is returned as is, so its faults and cancellation reach the caller
    // without extra wrapping.
    return commandHandler.Execute(command, context, gracefulCancellationToken, shutdownCancellationToken);
  }

  /// <summary>
  /// Executes a command.
  /// </summary>
  /// <param name="command">
  /// <para>The <see cref="ICommand"/> to execute. Cannot be null.</para>
  /// </param>
  /// <typeparam name="TCommand">
  /// The type of the <see cref="ICommand"/> to execute.
  /// </typeparam>
  /// <exception cref="ArgumentNullException">
  /// <paramref name="command"/> is null.
  /// </exception>
  /// <exception cref="InvalidOperationException">
  /// No usable command handler is registered for <paramref name="command"/>.
  /// </exception>
  public Task Execute<TCommand, TContext>(TCommand command, TContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken) where TCommand : ICommand
  {
    // Validate parameter
    if (command is null)
    {
      throw new ArgumentNullException(nameof(command));
    }

    // Ask for the handler and execute it.
    var commandHandler = GetCommandHandler<ICommandHandler<TCommand, TContext>, TCommand>(); ;
    // Same contract as the result overload; only the handler interface differs.
    return commandHandler.Execute(command, context, gracefulCancellationToken, shutdownCancellationToken);
  }

  #endregion ICommandBus Members
}
