/*
 * EventArgs subclass with no members. Its type alone carries the meaning.
 */
using System;

namespace OfficeSuite.Calendar.Core.EventArguments
{
    public class ImportFromLocalAccountEventArgs : EventArgs 
    {
    }
}
