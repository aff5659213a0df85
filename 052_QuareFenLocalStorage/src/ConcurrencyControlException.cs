/*
 * Exception that carries a ConcurrencyControlErrorType next to its message, so callers can branch
 * on it.
 */
namespace QuareFen.LocalStorage;

using System;

public class ConcurrencyControlException : Exception {
  public ConcurrencyControlException(string message, ConcurrencyControlErrorType concurrencyControlErrorType) : base(message) {
    ConcurrencyControlErrorType = concurrencyControlErrorType;
  }

  public ConcurrencyControlErrorType ConcurrencyControlErrorType { get; }
}
