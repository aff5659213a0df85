/*
 * Keeps data commands under string names, each built lazily by a factory and cached per
 * execution-context type. A caller registers a factory with Add or GetOrAdd, then fetches with
 * GetCommand. Each name maps to a container, and the container calls its factory once per context
 * type. Every public method except Dispose first checks that the collection is not disposed, and
 * all outer methods share one lock. Remove and Dispose also dispose the commands already built.
 */
using System;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Data
{
	public class PreparedCommandCollection : IDisposable
	{
		/// <summary>
		/// Holds one factory and builds at most one command per execution-context type, on the
		/// first request for that type.
		/// </summary>
		private class DataCommandContainer : IDisposable
		{
			private readonly Func<IExecutionContext, DataCommand> factory;

			/// <summary>
			/// Created on the first GetCommand call, so a container that was never asked for a
			/// command has nothing to release in Dispose.
			/// </summary>
			private Dictionary<ExecutionContextType, DataCommand> dataCommands;

			public DataCommandContainer(Func<IExecutionContext, DataCommand> factory)
			{
				this.factory = factory;
			}

			public void Dispose()
			{
				if (dataCommands == null)
				{
					return;
				}
				foreach (DataCommand value in dataCommands.Values)
				{
					value.Dispose();
				}
			}

			public DataCommand GetCommand(IExecutionContext executionContext)
			{
				EnsureInstance();
				// The key is the context type, not the instance, so a second context of the same
				// type gets the command built for the first.
				if (!dataCommands.ContainsKey(executionContext.Type))
				{
					dataCommands.Add(executionContext.Type, factory(executionContext));
				}
				return dataCommands[executionContext.Type];
			}

			private void EnsureInstance()
			{
				if (dataCommands == null)
				{
					dataCommands = new Dictionary<ExecutionContextType, DataCommand>();
				}
			}
		}

		private readonly Dictionary<string, DataCommandContainer> preparedCommands = new Dictionary<string, DataCommandContainer>();

		private object syncRoot = new object();

		private bool isDisposed;

		public DataCommand GetCommand(IExecutionContext executionContext, string name)
		{
			ThrowIfDisposed();
			lock (syncRoot)
			{
				// A name that was never registered makes the dictionary indexer throw
				// KeyNotFoundException; GetOrAdd registers on demand instead.
				return preparedCommands[name].GetCommand(executionContext);
			}
		}

		public DataCommand GetOrAdd(IExecutionContext executionContext, string name, Func<IExecutionContext, DataCommand> factory)
		{
			ThrowIfDisposed();
			lock (syncRoot)
			{
				DataCommandContainer dataCommandContainer = null;
				// If the name already exists, the factory passed here is ignored and the stored
				// one is used. For example, two calls with the same name and context type run the
				// first factory only once.
				if (!preparedCommands.ContainsKey(name))
				{
					dataCommandContainer = new DataCommandContainer(factory);
					preparedCommands.Add(name, dataCommandContainer);
				}
				else
				{
					dataCommandContainer = preparedCommands[name];
				}
				return dataCommandContainer.GetCommand(executionContext);
			}
		}

		public void Add(string name, Func<IExecutionContext, DataCommand> factory)
		{
			ThrowIfDisposed();
			lock (syncRoot)
			{
				if (!preparedCommands.ContainsKey(name))
				{
					preparedCommands.Add(name, new DataCommandContainer(factory));
					return;
				}
				throw new InvalidOperationException("Command with that key already exists");
			}
		}

		public bool Remove(string name)
		{
			ThrowIfDisposed();
			lock (syncRoot)
			{
				// Removing disposes the container, so commands it already built are released.
				DataCommandContainer dataCommandContainer;
				if (!preparedCommands.TryGetValue(name, out dataCommandContainer))
				{
					return false;
				}
				preparedCommands.Remove(name);
				dataCommandContainer.Dispose();
				return true;
			}
		}

		private void ThrowIfDisposed()
		{
			if (isDisposed)
			{
				throw new ObjectDisposedException(GetType().Name);
			}
		}

		public void Dispose()
		{
			lock (syncRoot)
			{
				if (!isDisposed)
				{
					// The flag is set before the containers are disposed, so later calls fail in
					// ThrowIfDisposed and a second Dispose does nothing.
					isDisposed = true;
					{
						foreach (DataCommandContainer value in preparedCommands.Values)
						{
							value.Dispose();
						}
						return;
					}
				}
			}
		}
	}
}
