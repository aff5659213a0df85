using System.Threading;

namespace OfficeSuite.TagManager.GarnoVia.Evaluation;

internal sealed partial class ConfigurationView
{
    /// <summary>
    /// A read from outside any evaluation. An undeclared name reads from the data layer and has
    /// no answer; a declared one gives its memoized answer, else is evaluated in a fresh frame.
    /// </summary>
    private string ReadAnswer(string name, out VariableAnswer answer)
    {
        if (!rules.TryGetVariable(name, out int index))
        {
            answer = null;
            return ReadUndeclared(name);
        }

        answer = Volatile.Read(ref variableMemo[index]) ?? Evaluate(name, index, new EvaluationFrame());
        return answer.Value;
    }

    /// <summary>
    /// A read from inside an evaluation. A memoized answer is reused, as a trigger's is, only
    /// where its height still fits in the frame; otherwise the variable is evaluated again.
    /// </summary>
    private string? ReadNested(string name, EvaluationFrame frame)
    {
        if (!rules.TryGetVariable(name, out int index))
        {
            return ReadUndeclared(name);
        }

        VariableAnswer? memo = Volatile.Read(ref variableMemo[index]);
        if (memo is not null && frame.Fits(memo.Height))
        {
            frame.Reach(memo.Height);
            return memo.Value;
        }

        return Evaluate(name, index, frame).Value;
    }
}
