namespace DocumentLibrary
{        
    public enum NumberingScheme
    {
        /// <summary>
        /// NONE is -1 so the remaining schemes keep the 0-based numbers shown in their comments;
        /// reordering breaks those numbers.
        /// </summary>
        NONE = -1,
        alphaLcPeriod,                  // 0 = "*.", where * is lower case letter
        alphaUcPeriod,                  // 1 = "*.", where * is upper case letter
        arabicParenR,                   // 2 = "*)", where * is arabic number
        arabicPeriod,                   // 3 = "*.", where * is arabic number
        romanLcParenBoth,               // 4 = "(*)" where * is lower case roman number
        romanLcParenR,                  // 5 = "*)" where * is lower case roman number
        romanLcPeriod,                  // 6 = "*." where * is lower case roman number
        romanUcPeriod,                  // 7 = "*." where * is upper case roman number
        alphaLcParenBoth,               // 8 = "(*)" where * is lower case letter
        alphaLcParenR,                  // 9 = "*)" where * is lower case letter
        alphaUcParenBoth,               // 10 = "(*)" where * is upper case letter
        alphaUcParenR,                  // 11 = "*)" where * is upper case letter
        arabicParenBoth,                // 12 = "(*)" where * is arabic number 
        arabicPlain,                    // 13 = just arabic number
        romanUcParenBoth,               // 14 = "(*)" where * is upper case roman number
        romanUcParenR                   // 15 = "*)" where * is upper case roman number
    }
    
    public enum SpecialIndentationTypes
    {
        /// <summary>
        /// NOT_SET (-1) is distinct from NONE (0), so "no special indentation" can be told apart
        /// from "no value given".
        /// </summary>
        NOT_SET = -1,
        NONE = 0,
        FIRST_LINE,
        HANGING
    }

    public enum PowerPointSpacingTypes
    {
        /// <summary>
        /// NONE at -1 marks a missing spacing unit, separate from lines and points.
        /// </summary>
        NONE = -1,
        LINES = 0,
        POINTS = 1
    }

    public enum PowerPointTextAlignmentTypes
    {
        /// <summary>
        /// NONE at -1 marks a missing alignment, leaving 0 to 3 for actual alignments.
        /// </summary>
        NONE = -1,
        LEFT = 0,
        CENTER = 1,
        RIGHT = 2,
        JUSTIFY = 3
    }
}
