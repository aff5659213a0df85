using PDF;
using System.Collections.Generic;

namespace PDF.Controls;

/// <summary>
/// Linear back and forward history; mCurrent is -1 when empty and is otherwise an index into
/// mDestinations.
/// </summary>
public class NavigationHistory
{
    public void Push(Destination destination)
    {
        // A destination equal to the current one is ignored, so repeated pushes do not add
        // duplicate entries.
        if (destination == Destination) return;
        // Pushing after moving back drops the forward entries, as a browser does.
        while (mDestinations.Count > mCurrent + 1)
            mDestinations.RemoveAt(mCurrent + 1);

        mDestinations.Add(destination);
        mCurrent++;
    }

    public Destination Destination
    {
        get
        {
            if (mCurrent < 0 || mCurrent >= mDestinations.Count) return null;
            return mDestinations[mCurrent];
        }
    }

    public void MoveBack()
    {
        if (!CanMoveBack)
            return;
        mCurrent--;
    }
    public void MoveForward()
    {
        if (!CanMoveForward)
            return;
        mCurrent++;
    }
    public bool CanMoveBack => mCurrent > 0;
    public bool CanMoveForward => mCurrent + 1 < mDestinations.Count;


    List<Destination> mDestinations = new List<Destination>();
    int mCurrent = -1;

    public void Clear()
    {
        mCurrent = -1;
        mDestinations.Clear();
    }
}
