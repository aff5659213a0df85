using System.Diagnostics;
using System.IO.MemoryMappedFiles;

namespace QuareFen.Diagnostics;

/// <summary>
/// The processes of one product family, kept in a named shared memory block that every process of
/// the family opens: a header with the last id given, then one slot a process (Id, Type, Pid, Flags).
/// Creating the registry registers the current process; slots of processes that have exited are freed.
/// </summary>
public sealed class ProcessRegistry : IProcessRegistry, IDisposable
{
    private const int HeaderSize = 8;
    private const int SlotSize = 24;

    private readonly int maxProcesses;
    private readonly Mutex mutex;
    private readonly MemoryMappedFile memory;
    private readonly MemoryMappedViewAccessor view;
    private readonly int slot;

    public ProcessRegistry(string name, int processType, int maxProcesses)
    {
        this.maxProcesses = maxProcesses;
        mutex = new Mutex(false, name + "-lock");
        memory = MemoryMappedFile.CreateOrOpen(name, HeaderSize + (long)maxProcesses * SlotSize);
        view = memory.CreateViewAccessor();

        int pid = Process.GetCurrentProcess().Id;
        slot = Locked(() =>
        {
            for (int i = 0; i < this.maxProcesses; i++)
            {
                ProcessRegistration registration = Read(i);
                if (registration.Id == 0 || !IsAlive(registration.Pid))
                {
                    long id = view.ReadInt64(0) + 1;
                    view.Write(0, id);
                    Write(i, new ProcessRegistration(id, processType, pid, 0));
                    return i;
                }
            }

            throw new InvalidOperationException($"The process registry '{name}' holds {this.maxProcesses} processes already.");
        });
    }

    public ProcessRegistration CurrentProcessRegistration => Locked(() => Read(slot));

    public IEnumerable<ProcessRegistration> GetProcesses() => Locked(() =>
    {
        var processes = new List<ProcessRegistration>();
        for (int i = 0; i < maxProcesses; i++)
        {
            ProcessRegistration registration = Read(i);
            if (registration.Id == 0)
                continue;
            if (IsAlive(registration.Pid))
                processes.Add(registration);
            else
                Write(i, default);
        }
        return processes;
    });

    public void SetCurrentProcessFlags(ulong flags) => UpdateFlags(current => current | flags);

    public void ClearCurrentProcessFlags(ulong flags) => UpdateFlags(current => current & ~flags);

    public void Dispose()
    {
        Locked(() =>
        {
            Write(slot, default);
            return 0;
        });
        view.Dispose();
        memory.Dispose();
        mutex.Dispose();
    }

    private void UpdateFlags(Func<ulong, ulong> update) => Locked(() =>
    {
        ProcessRegistration current = Read(slot);
        Write(slot, new ProcessRegistration(current.Id, current.Type, current.Pid, update(current.Flags)));
        return 0;
    });

    private ProcessRegistration Read(int index)
    {
        long offset = HeaderSize + (long)index * SlotSize;
        return new ProcessRegistration(view.ReadInt64(offset), view.ReadInt32(offset + 8), view.ReadInt32(offset + 12), view.ReadUInt64(offset + 16));
    }

    private void Write(int index, ProcessRegistration registration)
    {
        long offset = HeaderSize + (long)index * SlotSize;
        view.Write(offset, registration.Id);
        view.Write(offset + 8, registration.Type);
        view.Write(offset + 12, registration.Pid);
        view.Write(offset + 16, registration.Flags);
    }

    private static bool IsAlive(int pid)
    {
        try
        {
            using var process = Process.GetProcessById(pid);
            return !process.HasExited;
        }
        catch (ArgumentException)
        {
            return false;
        }
    }

    private T Locked<T>(Func<T> action)
    {
        try
        {
            mutex.WaitOne();
        }
        catch (AbandonedMutexException)
        {
            // The owner exited while holding the lock; the slots stay readable.
        }
        try
        {
            return action();
        }
        finally
        {
            mutex.ReleaseMutex();
        }
    }
}
