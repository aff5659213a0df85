/*
 * Describes one table border on the ruler: which border it is, its position and the margins on
 * either side. Equality and hashing use all four values, so two instances with equal fields count
 * as the same in sets and dictionaries.
 */
using System;
using System.Diagnostics;

namespace WordApp
{
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class RulerBorderInfo : IEquatable<RulerBorderInfo>
    {
        public RulerBorderInfo()
        {
        }

        public RulerBorderInfo(quarefen.wordbe.TableBorderInfo info)
        {
            // Casts the library enum straight to RulerBorder, so the two enums' underlying values
            // must correspond.
            border = (RulerBorder)info._border;
            // Left and right borders take their position from the X value. Every other border type
            // takes it from Y.
            if (info._border == quarefen.wordbe.TableBorderInfo.BorderType.LEFT || info._border == quarefen.wordbe.TableBorderInfo.BorderType.RIGHT)
            {
                Position = info._borderX;
            }
            else
            {
                Position = info._borderY;
            }

            // Both margins are copied unchanged, with no unit conversion.
            MarginAfter = info._borderMarginAfterTw;
            MarginBefore = info._borderMarginBeforeTw;
        }

        public RulerBorder border { get; set; }
        public double Position { get; set; }
        public double MarginAfter { get; set; }
        public double MarginBefore { get; set; }

        private string DebuggerDisplay => $"{border} {Position}";

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj is RulerBorderInfo info)
            {
                return Equals(info);
            }

            return false;
        }

        public bool Equals(RulerBorderInfo other)
        {
            var t1 = AsTuple();
            var t2 = other.AsTuple();
            // Uses exact == on the doubles. Positions that differ by any rounding count as
            // different, and NaN never equals itself.
            return t1.Item1 == t2.Item1 && t1.Item2 == t2.Item2 && t1.Item3 == t2.Item3 && t1.Item4 == t2.Item4;
        }

        /// <summary>
        /// The hash comes from the same four fields as Equals. Because they are settable, changing
        /// one after an instance is stored in a hashed collection changes its hash.
        /// </summary>
        public override int GetHashCode()
        {
            return AsTuple().GetHashCode();
        }

        private (RulerBorder, double, double, double) AsTuple() => (border, Position, MarginAfter, MarginBefore);
    }
}
