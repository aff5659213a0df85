
/*
 * Delegate type that resolves a Type from a given context object.
 */
namespace OfficeSuite.Calendar.Core.Serialization;

public delegate Type TypeResolverDelegate(object context);
