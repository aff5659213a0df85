using System;

namespace MiraLor.Input
{
    /// <summary>
    /// A selection in the edited text as character positions from Start to End; a cursor is a
    /// selection of no length, and Empty stands for no selection at all.
    /// </summary>
    public readonly struct TextSelection : IEquatable<TextSelection>
    {
        public static readonly TextSelection Empty = new TextSelection(-1, -1);

        public TextSelection(int start, int end)
        {
            Start = start;
            End = end;
        }

        public int Start { get; }

        public int End { get; }

        public bool IsEmpty() => Equals(Empty);

        public bool IsCursor() => Start == End;

        public bool Equals(TextSelection other) => Start == other.Start && End == other.End;

        public override bool Equals(object obj) => obj is TextSelection other && Equals(other);

        public override int GetHashCode() => (Start * 397) ^ End;
    }
}
