/*
 * Exception for spooler failures, built from a message and optionally an inner exception.
 */
using System;
namespace OfficeSuite.Organizer.Core.Sync.Dispatching;

public class SpoolerException : Exception
{
  public SpoolerException(string message) : base(message) { }
  public SpoolerException(string message, Exception exception) : base(message, exception) { }
}
