/*
 * A two-argument callback that takes its second argument by read-only reference.
 */
namespace OfficeSuite.Organizer.Data;

public delegate void SetAction<T1, T2>(T1 arg1, in T2 arg2);
