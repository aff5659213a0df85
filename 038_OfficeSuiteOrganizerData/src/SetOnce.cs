/*
 * Holds a value that may be assigned once only; a second assignment throws even if equal, and
 * reading before assignment yields default(T).
 */
using OfficeSuite.Organizer.Common;
using System;

namespace OfficeSuite.Organizer.Data;

public class SetOnce<T>
{
    private bool set;
    private T value;

    public T Value
    {
        get => value;
        set
        {
            if (set)
                throw new InvalidOperationException("Value can be set only once");

            set = true;
            this.value = value;
        }
    }

    public static implicit operator T(SetOnce<T> toConvert)
    {
        return toConvert.value;
    }
}
