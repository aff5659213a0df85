/*
 * Holds a unit's names (translated and English abbreviations), its scale and shift, its type and
 * its rounding precision, and checks at construction only that the scale is nonzero.
 */
using System;

namespace MiraLor {
    public class Unit {

        /// <summary>
        /// Throws ArgumentException when scale is exactly 0d; every other argument, null names or a
        /// zero shift included, is stored unchanged.
        /// </summary>
        public Unit(string name, string abbreviation, string abbreviationEnglish, double scale, double shift, UnitType type, float roundingPrecisionDecimals) {
            if (scale == 0d) {
                throw new System.ArgumentException("Scale factor cannot be zero.");
            }

            Name = name;
            Abbreviation = abbreviation;
            AbbreviationEnglish = abbreviationEnglish;
            Scale = scale;
            Shift = shift;
            Type = type;
            RoundingPrecisionDecimals = roundingPrecisionDecimals;
        }

        public string Name {
            get;
            set;
        }

        /// <summary>
        /// Translated Abbreviation
        /// </summary>
        public string Abbreviation {
            get;
            set;
        }

        /// <summary>
        /// English Abbreviation
        /// </summary>
        public string AbbreviationEnglish {
            get;
            set;
        }

        /// <summary>
        /// Unlike the constructor, this setter accepts any value, 0 included.
        /// </summary>
        public double Scale {
            get;
            set;
        }

        public double Shift {
            get;
            set;
        }

        public UnitType Type {
            get;
            set;
        }

        /// <summary>
        /// Kept as the given float without any range check, so zero or negative values are
        /// accepted.
        /// </summary>
        public float RoundingPrecisionDecimals {
            get;
            set;
        }
    }
}
