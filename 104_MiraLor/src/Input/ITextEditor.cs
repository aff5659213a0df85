/*
 * Declares an editor contract that reads and replaces text by start and end positions and reports
 * the cursor range and kind for a selection. Events signal text changes and a completed
 * composition.
 */
using System;
using System.IO.Compression;
using MiraLor.Utils;
using System.Windows;
using System.Windows.Controls;
using MiraLor.Localization;
using QuareFen;
using System.Windows.Threading;
using OfficeSuite.Settings;
using NativeWrappers;

namespace MiraLor.Input
{
public interface ITextEditor
{
    event Action TextChanged;
    event Action CompleteComposition;
    int MaxTextLoad { get; set; }
    int GetTextLength();
    string GetText(int startTextPosition, int endTextPosition);
    void ReplaceText(int start, int end, string newText, int compositionStart, int compositionEnd);
    (int startCursorPos, int endCursorPos, string kind) GetCursorLoad(TextSelection selection);
}

}
