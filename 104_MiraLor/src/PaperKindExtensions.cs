using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Printing;

namespace MiraLor
{
    /// <summary>
    /// Translates between the paper kinds of System.Drawing.Printing (the printer's paper list) and
    /// the media size names of a WPF print ticket. A size that has no counterpart becomes
    /// PaperKind.Custom or PageMediaSizeName.Unknown.
    /// </summary>
    public static class PaperKindExtensions
    {
        private static readonly Dictionary<PaperKind, PageMediaSizeName> MediaSizeNames = new Dictionary<PaperKind, PageMediaSizeName>
        {
            { PaperKind.Letter, PageMediaSizeName.NorthAmericaLetter },
            { PaperKind.Legal, PageMediaSizeName.NorthAmericaLegal },
            { PaperKind.Executive, PageMediaSizeName.NorthAmericaExecutive },
            { PaperKind.Statement, PageMediaSizeName.NorthAmericaStatement },
            { PaperKind.Tabloid, PageMediaSizeName.NorthAmericaTabloid },
            { PaperKind.Quarto, PageMediaSizeName.NorthAmericaQuarto },
            { PaperKind.Note, PageMediaSizeName.NorthAmericaNote },
            { PaperKind.CSheet, PageMediaSizeName.NorthAmericaCSheet },
            { PaperKind.DSheet, PageMediaSizeName.NorthAmericaDSheet },
            { PaperKind.ESheet, PageMediaSizeName.NorthAmericaESheet },
            { PaperKind.Standard9x11, PageMediaSizeName.NorthAmerica9x11 },
            { PaperKind.Standard10x11, PageMediaSizeName.NorthAmerica10x11 },
            { PaperKind.Standard10x14, PageMediaSizeName.NorthAmerica10x14 },
            { PaperKind.Standard11x17, PageMediaSizeName.NorthAmerica11x17 },
            { PaperKind.LetterExtra, PageMediaSizeName.NorthAmericaLetterExtra },
            { PaperKind.LegalExtra, PageMediaSizeName.NorthAmericaLegalExtra },
            { PaperKind.LetterPlus, PageMediaSizeName.NorthAmericaLetterPlus },
            { PaperKind.LetterRotated, PageMediaSizeName.NorthAmericaLetterRotated },
            { PaperKind.TabloidExtra, PageMediaSizeName.NorthAmericaTabloidExtra },
            { PaperKind.APlus, PageMediaSizeName.NorthAmericaSuperA },
            { PaperKind.BPlus, PageMediaSizeName.NorthAmericaSuperB },
            { PaperKind.Number9Envelope, PageMediaSizeName.NorthAmericaNumber9Envelope },
            { PaperKind.Number10Envelope, PageMediaSizeName.NorthAmericaNumber10Envelope },
            { PaperKind.Number11Envelope, PageMediaSizeName.NorthAmericaNumber11Envelope },
            { PaperKind.Number12Envelope, PageMediaSizeName.NorthAmericaNumber12Envelope },
            { PaperKind.Number14Envelope, PageMediaSizeName.NorthAmericaNumber14Envelope },
            { PaperKind.MonarchEnvelope, PageMediaSizeName.NorthAmericaMonarchEnvelope },
            { PaperKind.PersonalEnvelope, PageMediaSizeName.NorthAmericaPersonalEnvelope },
            { PaperKind.GermanStandardFanfold, PageMediaSizeName.NorthAmericaGermanStandardFanfold },
            { PaperKind.GermanLegalFanfold, PageMediaSizeName.NorthAmericaGermanLegalFanfold },
            { PaperKind.A3, PageMediaSizeName.ISOA3 },
            { PaperKind.A4, PageMediaSizeName.ISOA4 },
            { PaperKind.A5, PageMediaSizeName.ISOA5 },
            { PaperKind.A6, PageMediaSizeName.ISOA6 },
            { PaperKind.A3Extra, PageMediaSizeName.ISOA3Extra },
            { PaperKind.A4Extra, PageMediaSizeName.ISOA4Extra },
            { PaperKind.A5Extra, PageMediaSizeName.ISOA5Extra },
            { PaperKind.A3Rotated, PageMediaSizeName.ISOA3Rotated },
            { PaperKind.A4Rotated, PageMediaSizeName.ISOA4Rotated },
            { PaperKind.A5Rotated, PageMediaSizeName.ISOA5Rotated },
            { PaperKind.A6Rotated, PageMediaSizeName.ISOA6Rotated },
            { PaperKind.IsoB4, PageMediaSizeName.ISOB4 },
            { PaperKind.B5Extra, PageMediaSizeName.ISOB5Extra },
            { PaperKind.B4, PageMediaSizeName.JISB4 },
            { PaperKind.B5, PageMediaSizeName.JISB5 },
            { PaperKind.B6Jis, PageMediaSizeName.JISB6 },
            { PaperKind.B4JisRotated, PageMediaSizeName.JISB4Rotated },
            { PaperKind.B5JisRotated, PageMediaSizeName.JISB5Rotated },
            { PaperKind.B6JisRotated, PageMediaSizeName.JISB6Rotated },
            { PaperKind.A4Plus, PageMediaSizeName.OtherMetricA4Plus },
            { PaperKind.Folio, PageMediaSizeName.OtherMetricFolio },
            { PaperKind.InviteEnvelope, PageMediaSizeName.OtherMetricInviteEnvelope },
            { PaperKind.ItalyEnvelope, PageMediaSizeName.OtherMetricItalianEnvelope },
            { PaperKind.DLEnvelope, PageMediaSizeName.ISODLEnvelope },
            { PaperKind.C3Envelope, PageMediaSizeName.ISOC3Envelope },
            { PaperKind.C4Envelope, PageMediaSizeName.ISOC4Envelope },
            { PaperKind.C5Envelope, PageMediaSizeName.ISOC5Envelope },
            { PaperKind.C6Envelope, PageMediaSizeName.ISOC6Envelope },
            { PaperKind.C65Envelope, PageMediaSizeName.ISOC6C5Envelope },
            { PaperKind.B4Envelope, PageMediaSizeName.ISOB4Envelope },
            { PaperKind.B5Envelope, PageMediaSizeName.ISOB5Envelope },
            { PaperKind.JapanesePostcard, PageMediaSizeName.JapanHagakiPostcard },
            { PaperKind.JapaneseDoublePostcard, PageMediaSizeName.JapanDoubleHagakiPostcard },
            { PaperKind.JapanesePostcardRotated, PageMediaSizeName.JapanHagakiPostcardRotated },
            { PaperKind.Prc16K, PageMediaSizeName.PRC16K },
            { PaperKind.Prc32K, PageMediaSizeName.PRC32K },
            { PaperKind.Prc32KBig, PageMediaSizeName.PRC32KBig },
        };

        private static readonly Dictionary<PageMediaSizeName, PaperKind> PaperKinds =
            MediaSizeNames.ToDictionary(pair => pair.Value, pair => pair.Key);

        public static PageMediaSizeName ToPageMediaSizeName(this PaperKind paperKind)
        {
            return MediaSizeNames.TryGetValue(paperKind, out PageMediaSizeName name) ? name : PageMediaSizeName.Unknown;
        }

        public static PaperKind ToPaperKind(this PageMediaSizeName pageMediaSizeName)
        {
            return PaperKinds.TryGetValue(pageMediaSizeName, out PaperKind kind) ? kind : PaperKind.Custom;
        }

        /// <summary>
        /// A ticket without a media size name gives no paper kind.
        /// </summary>
        public static PaperKind? ToPaperKind(this PageMediaSizeName? pageMediaSizeName)
        {
            return pageMediaSizeName?.ToPaperKind();
        }
    }
}
