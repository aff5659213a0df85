using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.TagManager.GarnoVia.Evaluation;

/// <summary>
/// The bookkeeping of one evaluation: the variables being evaluated, innermost
/// last, and for each one how far the nesting beneath it reached at its
/// deepest. It detects cycles and nesting that is too deep.
/// </summary>
internal sealed class EvaluationFrame
{
    // past this depth a read is refused
    internal const int MaxDepth = 64;
    private const int InitialCapacity = 4;

    private string[] names = new string[InitialCapacity];
    private int[] reached = new int[InitialCapacity];
    private int depth;

    internal bool Tainted { get; private set; }

    internal void Taint() => Tainted = true;

    /// <summary>
    /// Enters a variable. A name already being evaluated means a cycle, and a
    /// name that does not fit means a nesting too deep; both taint the frame.
    /// </summary>
    internal bool TryEnter(string name)
    {
        // Depth reaching MaxDepth refuses a 65th nested variable; a name already on the stack is a
        // cycle.
        if (depth == MaxDepth || System.Array.IndexOf(names, name, 0, depth) >= 0)
        {
            Tainted = true;
            return false;
        }

        if (depth == names.Length)
        {
            // Capacity doubles from 4 up to 64, so the arrays never grow beyond MaxDepth.
            System.Array.Resize(ref names, System.Math.Min(names.Length * 2, MaxDepth));
            System.Array.Resize(ref reached, names.Length);
        }

        names[depth] = name;
        // nothing has been collected for its evaluation yet
        reached[depth] = depth + 1;
        depth++;
        return true;
    }

    /// <summary>
    /// Leaves the innermost variable, returns how nested its evaluation turned
    /// out to be and carries that reach to the evaluation above.
    /// </summary>
    internal int Leave()
    {
        depth--;
        // Example: entered at depth 2 with nesting beneath it reaching level 5, the height is 5 -
        // 2 = 3.
        int height = reached[depth] - depth;
        if (depth > 0)
        {
            // The parent's reach becomes the deepest level seen beneath any of its children.
            reached[depth - 1] = System.Math.Max(reached[depth - 1], reached[depth]);
        }

        return height;
    }

    /// <summary>
    /// Whether an evaluation of the given height still fits at the current depth.
    /// </summary>
    internal bool Fits(int height) => depth + height <= MaxDepth;

    // records the reach of a memoized evaluation of the given height
    internal void Reach(int height) => reached[depth - 1] = System.Math.Max(reached[depth - 1], depth + height);

    /// <summary>
    /// Starts measuring the reach at the current depth and returns the mark to
    /// hand back to EndMeasure.
    /// </summary>
    internal int StartMeasure()
    {
        // Assumes at least one variable has been entered; at depth zero the index is -1.
        int mark = reached[depth - 1];
        reached[depth - 1] = depth;
        return mark;
    }

    /// <summary>Takes back the mark, carrying what the measurement reached.</summary>
    internal int EndMeasure(int mark)
    {
        int height = reached[depth - 1];
        reached[depth - 1] = System.Math.Max(mark, height);
        return height - depth;
    }

    /// <summary>
    /// The variables from the refused name to the innermost one, in ordinal
    /// order. Null when the name is not being evaluated, as when the chain ran
    /// too deep.
    /// </summary>
    internal IReadOnlyList<string>? CycleThrough(string name)
    {
        int at = System.Array.IndexOf(names, name, 0, depth);
        // The names are sorted, so the same cycle gives the same report whichever variable it was
        // entered from.
        return at < 0 ? null : names.Skip(at).Take(depth - at).Order(System.StringComparer.Ordinal).ToArray();
    }
}
