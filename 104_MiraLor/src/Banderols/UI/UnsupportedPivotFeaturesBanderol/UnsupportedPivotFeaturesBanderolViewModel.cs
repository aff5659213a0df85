/*
 * Banderol that splits one localized sentence into plain text around a hyperlink.
 */
using QuareFen.Localization.Resources;
using System;
using System.Windows.Input;

namespace MiraLor.Banderols.UI.UnsupportedPivotFeaturesBanderol;

public class UnsupportedPivotFeaturesBanderolViewModel : BanderolViewModel
{
    public UnsupportedPivotFeaturesBanderolViewModel()
    {
        // Splits on both '[' and ']', so "See [details] here" gives "See ", "details" and " here".
        // A string with fewer than two brackets makes the indexing below throw.
        string[] texts = SharedStrings.UnsupportedPivotFeaturesBanderol.Split("[]".ToCharArray());

        LeftText = texts[0];
        HyperlinkText = texts[1];
        RightText = texts[2];
    }

    public string LeftText { get; private set; }
    public string HyperlinkText { get; private set; }
    public string RightText { get; private set; }

    public ICommand ShowDetailsCommand { get; set; }
    public ICommand CloseCommand { get; set; }
}
