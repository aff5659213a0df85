/*
 * Lets a view bind to a page element editor and its text block editor properties through one
 * object. Both are taken from the primary constructor and cannot be replaced afterwards.
 */
using PDF;
using PDF.Controls;
using PDF.Controls.Collections;
using PDF.Controls.Editing;
using System;
using System.Windows;
using PDFCommon;
using PDFCommon.Utils;
using Prism.Commands;
using Prism.Mvvm;
using System.Windows.Controls;
using FloatTuple = System.Tuple<float?, float?, float?, float?>;
using DoubleTuple = System.Tuple<double?, double?, double?, double?>;
using System.Diagnostics.CodeAnalysis;
using OfficeSuite.Localization;
using TextBox = System.Windows.Controls.TextBox;

namespace PDFEditorApp.ViewModels
{
    public class PageElementEditorViewModel(
        PageElementEditor pageElementEditor,
        TextBlockEditorProperties textBlockEditorProperties) : BindableBase
    {
        public PageElementEditor PageElementEditor { get; } = pageElementEditor;
        public TextBlockEditorProperties TextBlockEditorProperties { get; } = textBlockEditorProperties;
    }
}
