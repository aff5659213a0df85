using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentLibrary;
using MiraLor;
using MiraLor.Utils;
using QuareFen.Wpf.Utils;
using TextEditing;

namespace WordApp.DocProperties
{
    /// <summary>
    /// The bullets and numbering of a presentation's selection as 074's bullets dialog (SetBulletDialog) and numbering
    /// dialog (SetStartNumberDialog) show them, read from the editor, and the dialogs' results set through it in the
    /// presentations' text editor's rules (TextEditorViewModel): a scheme, start number, colour or size is set only
    /// where it differs from the selection's.
    /// </summary>
    public class BulletPropertiesViewModel
    {
        /// <summary>A preview's side at 100% scaling, in device-independent pixels.</summary>
        private const double PreviewSizeAtDefaultDpi = 76;

        private static readonly PredefinedBulletScheme[] BulletSchemes =
        {
            PredefinedBulletScheme.no_bullet, PredefinedBulletScheme.filledRound, PredefinedBulletScheme.hollowRound, PredefinedBulletScheme.filledSquare,
            PredefinedBulletScheme.hollowSquare, PredefinedBulletScheme.star, PredefinedBulletScheme.arrow, PredefinedBulletScheme.checkmark
        };

        private static readonly NumberingScheme[] NumberingSchemes =
        {
            NumberingScheme.NONE, NumberingScheme.arabicPeriod, NumberingScheme.arabicParenR, NumberingScheme.romanUcPeriod,
            NumberingScheme.alphaUcPeriod, NumberingScheme.alphaLcParenR, NumberingScheme.alphaLcPeriod, NumberingScheme.romanLcPeriod
        };

        private readonly WordBasePresenterViewModel presenter;

        public BulletPropertiesViewModel(WordBasePresenterViewModel presenter)
        {
            this.presenter = presenter;
        }

        private TextSelectionProperties Selection => presenter.Editor?.getTextSelectionProperties();

        private int PreviewSize => (int)(PreviewSizeAtDefaultDpi * UIHelper.GetCurrentDPIScaleFactor());

        /// <summary>The selection's bullet scheme; none where its paragraphs differ or some (not all the same) have a picture.</summary>
        public BaseBulletInfo<PredefinedBulletScheme> SelectedBullet
        {
            get
            {
                TextSelectionProperties selection = Selection;
                if (selection != null && (selection.shouldSelectBulletType() && !selection.hasBulletPicture() || selection.hasSameBulletPicture()))
                    return new BaseBulletInfo<PredefinedBulletScheme>(selection.getPredefinedBulletScheme());
                return null;
            }
        }

        public bool HasAnyPictureBullet => Selection?.hasBulletPicture() == true;

        public bool HasSamePictureBullet => Selection?.hasSameBulletPicture() == true;

        /// <summary>The symbol of the selection's custom bullet, where its paragraphs share one.</summary>
        public int? BulletSymbol => Selection?.hasSameCustomBullet() == true ? Selection.getBulletChar() : (int?)null;

        public string BulletFont => string.IsNullOrEmpty(Selection?.getBulletFont()) ? null : Selection.getBulletFont();

        public float? BulletSize => Selection?.selectionHasSameBulletSize() == true ? Selection.getBulletSize() : (float?)null;

        public ColorItem BulletColor => Selection?.selectionHasSameBulletColor() == true ? ToColorItem(Selection.getBulletColor()) : null;

        private bool HasSameNumberingType => Selection?.shouldSelectNumberingScheme() == true && Selection?.shouldSelectStartNumber() == true;

        public BaseBulletInfo<NumberingScheme> SelectedNumberingBullet => HasSameNumberingType ? new BaseBulletInfo<NumberingScheme>(Selection.getNumberingScheme()) : null;

        public int NumberingStart => HasSameNumberingType ? Selection.getStartNumber() : 1;

        /// <summary>The numbering dialog is for a selection whose paragraphs share a start number.</summary>
        public bool CanSetNumberingValue => Selection?.shouldSelectStartNumber() == true;

        public bool IsRightToLeft => Selection?.getParagraphDirection() == ParagraphDirection.RTL;

        /// <summary>The bullets dialog's gallery: the predefined schemes, with the chosen symbol or the selection's own bullet in the last place.</summary>
        public IEnumerable<BaseBulletInfo<PredefinedBulletScheme>> GetBullets(ColorItem color, int? symbol, string font, bool hasCustomPreview)
        {
            quarefen.wordbe.EditorView editor = presenter.Editor;
            if (editor == null)
                return Enumerable.Empty<BaseBulletInfo<PredefinedBulletScheme>>();

            int size = PreviewSize;
            var bullets = BulletSchemes.Select(scheme => new BaseBulletInfo<PredefinedBulletScheme>(scheme,
                editor.previewBullet(new BulletScheme(scheme), ToDrawMLColor(color), size, size).ToImageSource())).ToList();
            if (symbol.HasValue && font != null)
            {
                bullets[bullets.Count - 1] = new BaseBulletInfo<PredefinedBulletScheme>(PredefinedBulletScheme.no_bullet,
                    editor.previewBullet(new BulletScheme((uint)symbol.Value, font), ToDrawMLColor(color), size, size).ToImageSource());
            }
            else if (hasCustomPreview)
            {
                bullets[bullets.Count - 1] = new BaseBulletInfo<PredefinedBulletScheme>(PredefinedBulletScheme.no_bullet,
                    editor.previewCustomBulletForSelection(size, size).ToImageSource());
            }
            return bullets;
        }

        /// <summary>The numbering dialog's gallery: each scheme from the start number.</summary>
        public IEnumerable<BaseBulletInfo<NumberingScheme>> GetNumberingBullets(ColorItem color, int startNumber)
        {
            quarefen.wordbe.EditorView editor = presenter.Editor;
            if (editor == null)
                return Enumerable.Empty<BaseBulletInfo<NumberingScheme>>();

            int size = PreviewSize;
            return NumberingSchemes.Select(scheme => new BaseBulletInfo<NumberingScheme>(scheme,
                editor.previewNumbering(scheme, startNumber, ToDrawMLColor(color), size, size).ToImageSource())).ToList();
        }

        /// <summary>Sets the bullets dialog's choice: a predefined scheme, or a custom symbol that differs from the selection's, else its colour and size.</summary>
        public void SetAdvancedPredefinedBullets(PredefinedBulletScheme? scheme, int? symbol, string font, ColorItem color, bool isAutoColor, double? size)
        {
            BulletSettings settings = FromColorAndSize(color, size, isAutoColor);
            bool schemeChanged = scheme != null && !scheme.Equals(SelectedBullet?.ItemID);
            bool isPredefined = schemeChanged && scheme != PredefinedBulletScheme.custom;
            bool isCustom = scheme == PredefinedBulletScheme.custom && symbol.HasValue && font != null
                && (symbol.Value != Selection?.getBulletChar() || font != BulletFont);

            BulletScheme newScheme = isPredefined ? new BulletScheme(scheme.Value) : isCustom ? new BulletScheme((uint)symbol.Value, font) : null;
            if (newScheme != null)
                presenter.Change(editor => editor.setBulletScheme(newScheme, settings));
            else if (settings.hasSettings())
                presenter.Change(editor => editor.setBulletSettings(settings));
        }

        /// <summary>Sets the picture that the bullets dialog chose as the selection's bullet.</summary>
        public void SetBulletPicture(string path, string mime, double? size)
        {
            byte[] bytes = File.ReadAllBytes(path);
            BulletSettings settings = FromColorAndSize(null, size);
            presenter.Change(editor => editor.setBulletPicture(bytes, (uint)bytes.Length, mime, settings));
        }

        /// <summary>Sets the numbering dialog's choice: the scheme from the start number where either changed, else its colour and size.</summary>
        public void SetAdvancedNumbering(NumberingScheme? scheme, int startNumber, ColorItem color, bool isAutoColor, double? size)
        {
            BulletSettings settings = FromColorAndSize(color, size, isAutoColor);
            if (scheme.HasValue && (scheme.Value != SelectedNumberingBullet?.ItemID || NumberingStart != startNumber))
                presenter.Change(editor => editor.setAdvancedNumbering(scheme.Value, startNumber, settings));
            else if (settings.hasSettings())
                presenter.Change(editor => editor.setBulletSettings(settings));
        }

        private BulletSettings FromColorAndSize(ColorItem color, double? size, bool isAutoColor = false)
        {
            var settings = new BulletSettings();
            if (isAutoColor)
                settings.setAutoColor(true);
            else if (color != null && !color.Equals(BulletColor))
                settings.setColor(ToDrawMLColor(color));

            float? current = BulletSize;
            if (size.HasValue && (!current.HasValue || Math.Abs(size.Value - current.Value) > 0.009f))
                settings.setSize((int)size.Value);
            return settings;
        }

        private static DrawMLColor ToDrawMLColor(ColorItem color) => color == null ? null : DrawMLColor.createFromColor(color.Color.ToLibraryColor());

        private ColorItem ToColorItem(DrawMLColor color)
        {
            return new ColorItem(ColorConverterHelper.ColorFromInt(presenter.Editor.drawMLColorToRGB(color)));
        }
    }
}
