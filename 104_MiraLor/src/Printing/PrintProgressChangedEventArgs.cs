/*
 * Carries the single progress count that is passed to WritingProgressChanged handlers.
 */
using System;

namespace MiraLor.Printing;

public class PrintProgressChangedEventArgs : EventArgs
{
    public PrintProgressChangedEventArgs(int number)
    {
        Number = number;
    }

    public int Number { get; }
}
