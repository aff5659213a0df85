/*
 * Holds an immutable record of one registered process (numeric id, type, process id and a 64-bit
 * flags value) and declares a disposable registry that reports the current process's entry, lists
 * all entries and changes the current entry's flags.
 */
using System;
using System.Collections.Generic;

namespace QuareFen.Diagnostics;

public readonly struct ProcessRegistration:IEquatable<ProcessRegistration>
{
    /// <summary>
    /// Every number is -1 and no flags are set, so this value equals any registration whose Id is
    /// -1.
    /// </summary>
    public static readonly ProcessRegistration Null = new(-1, -1, -1, 0);

    public ProcessRegistration(long id, int type, int processId,ulong flags)
    {
        Id = id;
        Type = type;
        Pid = processId;
        Flags = flags;
    }

    public long Id { get; }
    public int Type { get; }
    public int Pid { get; }

    public ulong Flags { get; }

    public override bool Equals(object obj)
    {
        if (obj is ProcessRegistration other)
            return Equals(other);
        return false;
    }

    public bool Equals(ProcessRegistration other)
    {
        // Identity rests on Id alone, so two registrations with the same Id but different Type,
        // Pid or Flags count as equal.
        return Id == other.Id;
    }

    public override int GetHashCode()
    {
        // The hash uses only Id, matching Equals, so equal registrations always produce equal
        // hashes in sets and dictionaries.
        return 2108858624 + Id.GetHashCode();
    }

    public static bool operator ==(ProcessRegistration left, ProcessRegistration right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(ProcessRegistration left, ProcessRegistration right)
    {
        return !(left == right);
    }

    public override string ToString()
    {
        return $"Id:{Id}, Type:{Type}, PID:{Pid}, Flags:{Flags}";
    }
}

public interface IProcessRegistry : IDisposable
{
    public ProcessRegistration CurrentProcessRegistration { get; }
    public IEnumerable<ProcessRegistration> GetProcesses();
    public void SetCurrentProcessFlags(ulong flags);
    public void ClearCurrentProcessFlags(ulong flags);
}
