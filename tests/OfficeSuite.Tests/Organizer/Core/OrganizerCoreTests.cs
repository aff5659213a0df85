using System;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using CommonServiceLocator;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Configuration;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Data;
using OfficeSuite.Organizer.Core.Sync.Dispatching;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Organizer.Core.Sync.Priority;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Migrations;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;

namespace OfficeSuite.Tests.Organizer.Core
{
    /// <summary>
    /// The organizer core: commands run through their mapped handlers, the dispatcher's priority
    /// rules, and the settings services on the suite's storage.
    /// </summary>
    [Collection(nameof(ServiceLocator))]
    public class OrganizerCoreTests : IDisposable
    {
        public class CountFolderCommand : ICommand<int>
        {
            public int Items { get; set; }
        }

        public class CountFolderCommandHandler : ICommandHandler<CountFolderCommand, CommandExecutionContext, int>
        {
            public Task<int> Execute(CountFolderCommand command, CommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
            {
                gracefulCancellationToken.ThrowIfCancellationRequested();
                return Task.FromResult(command.Items * 2);
            }
        }

        public abstract class AbstractHandler : ICommandHandler<AuthenticateCommand, CommandExecutionContext>
        {
            public abstract Task Execute(AuthenticateCommand command, CommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken);
        }

        private readonly StorageFixture fixture = new StorageFixture();

        public void Dispose() => fixture.Dispose();

        private static ICommandBus BuildBus(Action<ICommandHandlerMapRegistrator> map, out IRegistrationContainer container)
        {
            var registrator = new CommandHandlerMapRegistrator();
            map(registrator);
            var scope = ServiceScope.CreateApplicationScope();
            scope.Services.AddSingleton<ILogger>(new StorageFixture.RecordingLogger());
            scope.Services.AddSingleton<ICommandHandlerMapProvider>(registrator.BuildProvider());
            scope.Services.AddTransient<CountFolderCommandHandler>();
            scope.Services.AddSingleton<ICommandBus, CommandBus>();
            container = scope.BuildContainer();
            return container.ServiceProvider.GetService<ICommandBus>();
        }

        [Fact]
        public async Task CommandBus_RunsTheMappedHandlerResolvedFromTheContainer()
        {
            var bus = BuildBus(r => r.Map<CountFolderCommand, CountFolderCommandHandler>(), out var container);
            using (container)
            {
                var result = await bus.Execute<CountFolderCommand, CommandExecutionContext, int>(new CountFolderCommand { Items = 21 }, new CommandExecutionContext(), default, default);

                Assert.Equal(42, result);
            }
        }

        [Fact]
        public void CommandBus_RefusesACommandWithoutHandlerOrANullCommand()
        {
            var bus = BuildBus(r => { }, out var container);
            using (container)
            {
                Assert.IsType<InvalidOperationException>(Record.Exception(() => { bus.Execute<CountFolderCommand, CommandExecutionContext, int>(new CountFolderCommand(), new CommandExecutionContext(), default, default); }));
                Assert.IsType<ArgumentNullException>(Record.Exception(() => { bus.Execute<CountFolderCommand, CommandExecutionContext, int>(null, new CommandExecutionContext(), default, default); }));
            }
        }

        [Fact]
        public void CommandMap_TakesOneHandlerACommand_AndNoAbstractHandler()
        {
            var registrator = new CommandHandlerMapRegistrator();
            registrator.Map<CountFolderCommand, CountFolderCommandHandler>();
            var provider = registrator.BuildProvider();

            Assert.Throws<InvalidOperationException>(() => registrator.Map<CountFolderCommand, CountFolderCommandHandler>());
            Assert.Throws<InvalidOperationException>(() => registrator.Map<AuthenticateCommand, AbstractHandler>());
            Assert.Equal(typeof(CountFolderCommandHandler), provider.GetHandlerForCommand(typeof(CountFolderCommand)));
            Assert.Null(provider.GetHandlerForCommand(typeof(AuthenticateCommand)));
        }

        [Fact]
        public async Task CommandTask_CompletesWithTheResult_AndItsCloneCompletesTheSameTask()
        {
            var bus = BuildBus(r => r.Map<CountFolderCommand, CountFolderCommandHandler>(), out var container);
            using (container)
            {
                var task = new CommandTask<CountFolderCommand, int>(new CountFolderCommand { Items = 5 }, ExecutionPriority.Background, default, default);
                task.CancelByPriority(ExecutionPriority.Immediate);

                Assert.True(task.IsCancelledByPriority);
                Assert.Equal(ExecutionPriority.Immediate, task.CancellationPriority);
                Assert.ThrowsAny<OperationCanceledException>(() => task.Execute(bus, new CommandExecutionContext(), default, default));

                var clone = (CommandTask<CountFolderCommand, int>)task.Clone();
                Assert.False(clone.IsCancelledByPriority);
                clone.Execute(bus, new CommandExecutionContext(), default, default);
                Assert.Equal(10, await task.Task);
            }
        }

        [Fact]
        public void DispatcherQueue_DequeuesImmediateFirst_NewestImmediateAhead_OthersInOrder()
        {
            var queue = new ConcurrentPriorityQueue<CommandTask<AuthenticateCommand>>();
            CommandTask<AuthenticateCommand> Post(ExecutionPriority priority)
            {
                var task = new CommandTask<AuthenticateCommand>(new AuthenticateCommand(), priority, default, default);
                queue.Add(task);
                return task;
            }

            var background1 = Post(ExecutionPriority.Background);
            var foreground = Post(ExecutionPriority.Foreground);
            var background2 = Post(ExecutionPriority.Background);
            var immediate1 = Post(ExecutionPriority.Immediate);
            var immediate2 = Post(ExecutionPriority.Immediate);

            Assert.Equal(new[] { immediate2, immediate1, foreground, background1, background2 }, Enumerable.Range(0, 5).Select(_ => queue.Dequeue()));
            Assert.Null(queue.Dequeue());
        }

        [Fact]
        public void DispatcherQueue_PutsAPreemptedTaskBehindTheTaskOfItsOwnPriorityThatInterruptedIt()
        {
            var queue = new ConcurrentPriorityQueue<CommandTask<AuthenticateCommand>>();
            var interrupting = new CommandTask<AuthenticateCommand>(new AuthenticateCommand(), ExecutionPriority.Foreground, default, default);
            var waiting = new CommandTask<AuthenticateCommand>(new AuthenticateCommand(), ExecutionPriority.Foreground, default, default);
            var preempted = new CommandTask<AuthenticateCommand>(new AuthenticateCommand(), ExecutionPriority.Foreground, default, default);
            queue.InsertFirst(waiting);
            queue.InsertFirst(interrupting);

            queue.PrependDeprioritized(preempted, ExecutionPriority.Foreground);

            Assert.Equal(new[] { interrupting, preempted, waiting }, queue.ToArray());
        }

        [Fact]
        public void SettingsServices_KeepValuesInTheirStores_SessionValuesInMemory_EncryptedValuesUnreadable()
        {
            var account = new OfficeSuite.Organizer.Common.Data.Account(3, "5f0c1a2e-3b4c-4d5e-8f70-000000000003");
            string file = fixture.FileProvider.GetAccountStoreFileName(account, DbContextType.AccountSettingsStore);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            Assert.True(new AccountSettingsStoreMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest().All(r => r.IsSuccessful));
            var interval = new SettingDefinition<int>("sync_interval", 10);
            var password = new SettingDefinition<string>("password", null, isEncrypted: true);
            var online = new SettingDefinition<bool>("online", true, isSession: true);

            using (var store = new AccountSettingsDbContext(new DataSource(file, "main"), DataConnectionOptions.Blocking, fixture.Logger))
            {
                var settings = new AccountSettingsService(fixture.Logger, store);
                Assert.Equal(10, settings.GetValue(interval));
                settings.SetValue(interval, 15);
                settings.SetValue(password, "s3cret");
                settings.SetValue(online, false);
                Assert.False(settings.GetValue(online));
                Assert.True(store.AccountSettings.TryFindByKey("password", out string stored));
                Assert.NotEqual("s3cret", stored);
                Assert.False(store.AccountSettings.TryFindByKey("online", out _));
            }

            using (var store = new AccountSettingsDbContext(new DataSource(file, "main"), DataConnectionOptions.Blocking, fixture.Logger))
            {
                var settings = new AccountSettingsService(fixture.Logger, store);
                Assert.Equal(15, settings.GetValue(interval));
                Assert.Equal("s3cret", settings.GetValue(password));
                Assert.True(settings.GetValue(online));
                settings.RemoveValue(interval);
                Assert.Equal(10, settings.GetValue(interval));
            }
        }

        [Fact]
        public void Registration_EnumsAndObservableSubjectsResolveThroughTheContainer()
        {
            var scope = ServiceScope.CreateApplicationScope();
            scope.Services.AddSingleton<AccountType>(_ => AccountType.Calendar);
            scope.Services.AddSingletonObservableSubjectRegistration<string>();
            using var container = scope.BuildContainer();
            var provider = container.ServiceProvider;
            string received = null;
            using var subscription = provider.GetService<IObservable<string>>().Subscribe(value => received = value);

            provider.GetService<IObserver<string>>().OnNext("synchronized");

            Assert.Equal(AccountType.Calendar, provider.GetService<AccountType>());
            Assert.Equal("synchronized", received);
            Assert.Same(provider.GetService<Subject<string>>(), provider.GetService<IObserver<string>>());
        }

        [Fact]
        public void FileName_OfASubjectIsMadeValid_AndNumberedWhenTaken()
        {
            string directory = fixture.Settings.DataDirectory;
            Directory.CreateDirectory(directory);
            var name = new FileName("Q3/Q4 report", ".eml");
            File.WriteAllText(Path.Combine(directory, name.Name), "");
            File.WriteAllText(Path.Combine(directory, "Q3_Q4 report (1).eml"), "");

            Assert.Equal("Q3_Q4 report.eml", name.Name);
            Assert.Equal("Q3_Q4 report (2).eml", name.GenerateNonExistingFileName(directory).Name);
            Assert.Equal("new.eml", new FileName("new.eml").GenerateNonExistingFileName(directory).Name);
        }
    }
}
