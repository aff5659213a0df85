/*
 * Defines an IOException subtype for a lack of disk space; each constructor only forwards its
 * arguments to the base class.
 */
using System;

namespace Synchronizer.FileSystem.Exceptions;

public class NotEnoughDiskSpaceException : System.IO.IOException
{
    public NotEnoughDiskSpaceException() 
        : base()
    {
    }

    public NotEnoughDiskSpaceException(String message) 
        : base(message)
    {
    }

    public NotEnoughDiskSpaceException(String message, Exception inner) 
        : base(message, inner)
    {
    }
}
