using PDF;
using PDF.Controls;
using PDF.Controls.Collections;
using PDF.Controls.Editing;
using System;
using System.Windows;
using PDFCommon;
using PDFCommon.Adapters.Extensions;
using PDFCommon.Data;
using PDFCommon.PageElements.PageAreaComparings;
using PDFCommon.PageElements.TextBlocks;
using PDFCommon.PageElements.TextBlocks.Adapter;
using PDFCommon.Utils;
using Prism.Commands;
using Prism.Mvvm;
using System.Windows.Controls;
using PDFCommon.Adapters;
using FloatTuple = System.Tuple<float?, float?, float?, float?>;
using DoubleTuple = System.Tuple<double?, double?, double?, double?>;
using PDFCommon.Shared.Interfaces;
using System.Diagnostics.CodeAnalysis;
using OfficeSuite.Localization;
using PDFCore;
using PDFExtra;
using TextBox = System.Windows.Controls.TextBox;
using PDF.Controls.PageElements;
using PDFCommon.Configurations;

namespace PDFEditorApp.ViewModels
{
    /// <summary>
    /// Pairs a page element editor with its text block properties so both can be bound through one
    /// object.
    /// </summary>
    public class PageElementEditorViewModel(
        PageElementEditor pageElementEditor,
        TextBlockEditorProperties textBlockEditorProperties) : BindableBase
    {
        public PageElementEditor PageElementEditor { get; } = pageElementEditor;
        public TextBlockEditorProperties TextBlockEditorProperties { get; } = textBlockEditorProperties;
    }
}
