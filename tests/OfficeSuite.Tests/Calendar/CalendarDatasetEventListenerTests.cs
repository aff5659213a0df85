using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.Messages;
using OfficeSuite.Calendar.Wpf.Services;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.EventArguments;
using Xunit;

namespace OfficeSuite.Tests.Calendar
{
    /// <summary>
    /// 004's CalendarDatasetEventListener, which the calendar shell's folders and visible-range data source wait on:
    /// the dataset actions of every calendar account arrive in batches, and an added account asks for a full reload.
    /// </summary>
    public class CalendarDatasetEventListenerTests
    {
        private readonly Account account = new Account(7, "0d7e3c11-0000-4000-8000-000000000007");
        private readonly Events<ICalendarAccount> calendar = new Events<ICalendarAccount>(call => null);
        private readonly Events<IApplication> application;

        public CalendarDatasetEventListenerTests()
        {
            application = new Events<IApplication>(call =>
                call.MethodName == "get_UserAccounts" ? new List<Account> { account }
                : call.MethodName == "GetAccount" && Equals(call.Args[0], account) ? calendar.Object
                : null);
        }

        [Fact]
        public void A_created_event_reaches_the_listeners_in_its_batch_and_an_added_account_asks_for_a_reload()
        {
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            var listener = new CalendarDatasetEventListener(application.Object);
            var batches = new List<List<CalendarEventDatasetAction>>();
            var delivered = new ManualResetEventSlim();
            listener.DatasetEvent += (sender, batch) => { lock (batches) batches.Add(batch); delivered.Set(); };

            var created = new CalendarEventDatasetCreatedAction();
            calendar.Raise("EventDatasetCreated", created);
            Assert.True(delivered.Wait(TimeSpan.FromSeconds(5)));
            Assert.Same(created, Assert.Single(Assert.Single(batches)));

            delivered.Reset();
            application.Raise("AccountAdded", new AccountEventArgs { Account = account });
            Assert.True(delivered.Wait(TimeSpan.FromSeconds(5)));
            Assert.Empty(batches[1]);
        }

        // An interface whose events are kept for the test to raise; its other members answer through the given function.
        internal sealed class Events<T> : RealProxy where T : class
        {
            private readonly Func<IMethodCallMessage, object> answer;
            private readonly Dictionary<string, Delegate> handlers = new Dictionary<string, Delegate>();

            public Events(Func<IMethodCallMessage, object> answer) : base(typeof(T))
            {
                this.answer = answer;
            }

            public T Object => (T)GetTransparentProxy();

            public void Raise(string name, object args) => handlers[name].DynamicInvoke(Object, args);

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                object result = null;
                if (call.MethodName.StartsWith("add_") || call.MethodName.StartsWith("remove_"))
                {
                    string name = call.MethodName.Substring(call.MethodName.IndexOf('_') + 1);
                    handlers.TryGetValue(name, out Delegate current);
                    handlers[name] = call.MethodName.StartsWith("add_")
                        ? Delegate.Combine(current, (Delegate)call.Args[0])
                        : Delegate.Remove(current, (Delegate)call.Args[0]);
                }
                else
                {
                    result = answer(call);
                }

                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
