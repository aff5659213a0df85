/*
 * Automatic list numbering formats that combine a numeral kind (letters, arabic, roman, circled
 * and several scripts) with punctuation. NONE, at -1, means no numbering.
 */
namespace DocumentLibrary
{
    public enum NumberingScheme
    {
        NONE = -1,
        /// <summary>
        /// Schemes run from 0 to 40 in declaration order, so inserting a member mid-list renumbers
        /// every member after it.
        /// </summary>
        alphaLcPeriod = 0,
        alphaUcPeriod,
        arabicParenR,
        arabicPeriod,
        romanLcParenBoth,
        romanLcParenR,
        romanLcPeriod,
        romanUcPeriod,
        alphaLcParenBoth,
        alphaLcParenR,
        alphaUcParenBoth,
        alphaUcParenR,
        arabicParenBoth,
        arabicPlain,
        romanUcParenBoth,
        romanUcParenR,
        circleNumDbPlain,
        circleNumWdBlackPlain,
        circleNumWdWhitePlain,
        arabicDbPeriod,
        arabicDbPlain,
        ea1ChsPeriod,
        ea1ChsPlain,
        ea1ChtPeriod,
        ea1ChtPlain,
        ea1JpnChsDbPeriod,
        ea1JpnKorPlain,
        ea1JpnKorPeriod,
        arabic1Minus,
        arabic2Minus,
        hebrew2Minus,
        thaiAlphaPeriod,
        thaiAlphaParenR,
        thaiAlphaParenBoth,
        thaiNumPeriod,
        thaiNumParenR,
        thaiNumParenBoth,
        hindiAlphaPeriod,
        hindiNumPeriod,
        hindiNumParenR,
        hindiAlpha1Period
    }
}
