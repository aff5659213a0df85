/*
 * Registers command controls with ControlsManager by building one RibbonControlDescriptor per
 * control inside InitializeCommandDescriptors, which overrides the OfficeCommandsBase hook. Each
 * call pairs a string key with a descriptor whose first argument repeats that key in all but one
 * entry. The descriptor then takes seven string slots and sometimes a trailing bool. Most slot
 * strings are the control name behind a fixed prefix (tt, td, bt or mi, mi, at), plus a plain name
 * and a name usually ending in _large, and null leaves a slot empty. Descriptors are added in
 * source order, and InitAutomaticDescriptors runs only after every explicit entry.
 */
using MiraLor.ResourceManagement;

namespace ExcelApp
{
    public partial class ExcelCommands : OfficeCommandsBase
    {
        #region Commands

        /// <summary>
        /// Fills ControlsManager with straight-line code and has no branches or loops. Every
        /// descriptor is built from literals only, so no entry reads a value from another. Entries
        /// are tied together only where they pass identical slot strings, which is noted at those
        /// entries. Editing a string here affects just the descriptor it appears in, but other
        /// entries that pass the same literal keep their own copy.
        /// </summary>
        public override void InitializeCommandDescriptors()
        {
            // These eight top-level menu entries share one shape. They pass null for the second,
            // third, sixth and seventh slots and false as the ninth argument, so apart from the
            // name they carry only a bt key, an mi key and an at key.
            ControlsManager.AddDescriptor("PageLayoutMenu", new RibbonControlDescriptor(
               "PageLayoutMenu", null, null, "btPageLayoutMenu", "miPageLayoutMenu", null, null, "atPageLayoutMenu", false));

            // Traced for EditMenu, the key 'EditMenu' becomes btEditMenu in the fourth slot,
            // miEditMenu in the fifth and atEditMenu in the eighth. Its four null slots match
            // those of the other menu entries.
            ControlsManager.AddDescriptor("EditMenu", new RibbonControlDescriptor(
                "EditMenu", null, null, "btEditMenu", "miEditMenu", null, null, "atEditMenu", false));

            ControlsManager.AddDescriptor("ViewMenu", new RibbonControlDescriptor(
                "ViewMenu", null, null, "btViewMenu", "miViewMenu", null, null, "atViewMenu", false));

            ControlsManager.AddDescriptor("InsertMenu", new RibbonControlDescriptor(
               "InsertMenu", null, null, "btInsertMenu", "miInsertMenu", null, null, "atInsertMenu", false));

            ControlsManager.AddDescriptor("FormulasMenu", new RibbonControlDescriptor(
               "FormulasMenu", null, null, "btFormulasMenu", "miFormulasMenu", null, null, "atFormulasMenu", false));

            ControlsManager.AddDescriptor("DataMenu", new RibbonControlDescriptor(
               "DataMenu", null, null, "btDataMenu", "miDataMenu", null, null, "atDataMenu", false));

            ControlsManager.AddDescriptor("ReviewMenu", new RibbonControlDescriptor(
               "ReviewMenu", null, null, "btReviewMenu", "miReviewMenu", null, null, "atReviewMenu", false));

            // TransitionsMenu is the last of the eight menu entries. From the next entry on, the
            // second and third slots carry tt and td keys instead of null.
            ControlsManager.AddDescriptor("TransitionsMenu", new RibbonControlDescriptor(
               "TransitionsMenu", null, null, "btTransitionsMenu", "miTransitionsMenu", null, null, "atTransitionsMenu", false));

            // The closing parenthesis ends the descriptor after eight strings, so true goes to
            // AddDescriptor as an extra argument and is not the constructor's ninth. Slots two
            // through eight equal those of InsertComment further down, and only the key differs.
            ControlsManager.AddDescriptor("Comment", new RibbonControlDescriptor(
                "Comment", "ttInsertComment", "tdInsertComment", "miComment", "miComment", "AddNewComment", "AddNewComment_large", "atInsertComment"), true);

            // Like Comment above, this entry hands true to AddDescriptor rather than to the
            // descriptor. Its sixth and seventh slots are null, so it has no name pair.
            ControlsManager.AddDescriptor("MoreAccounting", new RibbonControlDescriptor(
                "MoreAccounting", "ttMoreAccounting", "tdMoreAccounting", "btMoreAccounting", "miMoreAccounting", null, null, "atMoreAccounting"), true);

            // The slot keys come from InsertRow, not from the full InsertRowContextMenu name, and
            // the ninth argument is false. No entry keyed InsertRow exists in this method, so this
            // entry alone uses these keys.
            ControlsManager.AddDescriptor("InsertRowContextMenu", new RibbonControlDescriptor(
                "InsertRowContextMenu", "ttInsertRow", "tdInsertRow", "btInsertRow", "miInsertRow", "InsertRows", "InsertRow_large", "atInsertRow", false));

            // Every slot from the second to the eighth is the same as in the DeleteRow entry added
            // later. The two differ only in the key and in this entry's explicit false ninth
            // argument.
            ControlsManager.AddDescriptor("DeleteRowContextMenu", new RibbonControlDescriptor(
                "DeleteRowContextMenu", "ttDeleteRow", "tdDeleteRow", "btDeleteRow", "miDeleteRow", "DeleteRows", "DeleteRow_large", "atDeleteRow", false));

            // The four sheet-navigation entries drop the ScrollTo part of their keys when forming
            // slot strings, so ScrollToFirstSheet yields ttFirstSheet, btFirstSheet, atFirstSheet
            // and the pair FirstSheet/FirstSheet_large. None of the four passes a ninth argument.
            ControlsManager.AddDescriptor("ScrollToFirstSheet", new RibbonControlDescriptor(
                "ScrollToFirstSheet", "ttFirstSheet", "tdFirstSheet", "btFirstSheet", "miFirstSheet", "FirstSheet", "FirstSheet_large", "atFirstSheet"));

            ControlsManager.AddDescriptor("ScrollToPreviousSheet", new RibbonControlDescriptor(
                "ScrollToPreviousSheet", "ttPreviousSheet", "tdPreviousSheet", "btPreviousSheet", "miPreviousSheet", "PreviousSheet", "PreviousSheet_large", "atPreviousSheet"));

            // The sixth slot is ExpandIconRight, not NextSheet as the naming of its three siblings
            // would give, while the seventh is still NextSheet_large. All eight strings match the
            // later NextSheet entry except the key.
            ControlsManager.AddDescriptor("ScrollToNextSheet", new RibbonControlDescriptor(
                "ScrollToNextSheet", "ttNextSheet", "tdNextSheet", "btNextSheet", "miNextSheet", "ExpandIconRight", "NextSheet_large", "atNextSheet"));

            // ScrollToLastSheet follows the plain pattern: every slot is LastSheet behind its
            // prefix, with LastSheet and LastSheet_large as the pair.
            ControlsManager.AddDescriptor("ScrollToLastSheet", new RibbonControlDescriptor(
                "ScrollToLastSheet", "ttLastSheet", "tdLastSheet", "btLastSheet", "miLastSheet", "LastSheet", "LastSheet_large", "atLastSheet"));

            // The seventh slot LayoutMenuCustom_large is also used by LayoutLastUsedMargins
            // further down. That entry has a different sixth slot and no false argument.
            ControlsManager.AddDescriptor("LayoutMenuLastMargin", new RibbonControlDescriptor(
                "LayoutMenuLastMargin", "ttLayoutMenuLastMargin", "tdLayoutMenuLastMargin", "btLayoutMenuLastMargin", "miLayoutMenuLastMargin", 
                "LayoutMenuLastMargin", "LayoutMenuCustom_large", "atLayoutMenuLastMargin", false));

            // GroupRows and GroupColumns share miGroup in the fifth slot and
            // DataGroup/DataGroup_large in the sixth and seventh, and keep separate tt, td, bt and
            // at keys. DataGroup and PivotFieldGroupBy pass the same pair.
            ControlsManager.AddDescriptor("GroupRows", new RibbonControlDescriptor(
                "GroupRows", "ttGroupRows", "tdGroupRows", "btGroupRows", "miGroup", "DataGroup", "DataGroup_large", "atGroupRows"));

            ControlsManager.AddDescriptor("GroupColumns", new RibbonControlDescriptor(
                "GroupColumns", "ttGroupColumns", "tdGroupColumns", "btGroupColumns", "miGroup", "DataGroup", "DataGroup_large", "atGroupColumns"));

            // Ungrouping mirrors the grouping entries: miUngroup is shared by rows and columns,
            // and DataUngroup/DataUngroup_large also appear in the DataUngroup and
            // PivotFieldUngroup entries.
            ControlsManager.AddDescriptor("UngroupRows", new RibbonControlDescriptor(
                "UngroupRows", "ttUngroupRows", "tdUngroupRows", "btUngroupRows", "miUngroup", "DataUngroup", "DataUngroup_large", "atUngroupRows"));

            ControlsManager.AddDescriptor("UngroupColumns", new RibbonControlDescriptor(
                "UngroupColumns", "ttUngroupColumns", "tdUngroupColumns", "btUngroupColumns", "miUngroup", "DataUngroup", "DataUngroup_large", "atUngroupColumns"));

            // The AddDescriptor key RepeatMenu and the constructor's first argument Repeat differ
            // here, while every other slot derives from Repeat. The sixth slot is RepeatLastAction
            // and the seventh is Repeat_large.
            ControlsManager.AddDescriptor("RepeatMenu", new RibbonControlDescriptor(
                "Repeat", "ttRepeat", "tdRepeat", "btRepeat", "miRepeat", "RepeatLastAction", "Repeat_large", "atRepeat"));

            // The five paste-formatting options from here through PasteKeepTextOnly have tt and td
            // keys but null sixth and seventh slots, so they carry no name pair.
            ControlsManager.AddDescriptor("PasteUseThemeFormatting", new RibbonControlDescriptor(
                "PasteUseThemeFormatting", "ttPasteUseThemeFormatting", "tdPasteUseThemeFormatting", "btPasteUseThemeFormatting", "miPasteUseThemeFormatting", null, null, "atPasteUseThemeFormatting"));

            ControlsManager.AddDescriptor("PasteUseDestinationFormatting", new RibbonControlDescriptor(
                "PasteUseDestinationFormatting", "ttPasteUseDestinationFormatting", "tdPasteUseDestinationFormatting", "btPasteUseDestinationFormatting", "miPasteUseDestinationFormatting", null, null, "atPasteUseDestinationFormatting"));

            ControlsManager.AddDescriptor("PasteKeepSourceFormatting", new RibbonControlDescriptor(
                "PasteKeepSourceFormatting", "ttPasteKeepSourceFormatting", "tdPasteKeepSourceFormatting", "btPasteKeepSourceFormatting", "miPasteKeepSourceFormatting", null, null, "atPasteKeepSourceFormatting"));

            ControlsManager.AddDescriptor("PastePicture", new RibbonControlDescriptor(
                "PastePicture", "ttPastePicture", "tdPastePicture", "btPastePicture", "miPastePicture", null, null, "atPastePicture"));

            ControlsManager.AddDescriptor("PasteKeepTextOnly", new RibbonControlDescriptor(
                "PasteKeepTextOnly", "ttPasteKeepTextOnly", "tdPasteKeepTextOnly", "btPasteKeepTextOnly", "miPasteKeepTextOnly", null, null, "atPasteKeepTextOnly"));

            // From PasteSpecialOptions through PasteSVGformat, the entries keep only the bt, mi
            // and at keys and pass null in the second, third, sixth and seventh slots.
            ControlsManager.AddDescriptor("PasteSpecialOptions", new RibbonControlDescriptor(
                "PasteSpecialOptions", null, null, "btPasteSpecialOptions", "miPasteSpecialOptions", null, null, "atPasteSpecialOptions"));

            ControlsManager.AddDescriptor("PasteDOCXformat", new RibbonControlDescriptor(
                "PasteDOCXformat", null, null, "btPasteDOCXformat", "miPasteDOCXformat", null, null, "atPasteDOCXformat"));

            ControlsManager.AddDescriptor("PasteRTFformat", new RibbonControlDescriptor(
                "PasteRTFformat", null, null, "btPasteRTFformat", "miPasteRTFformat", null, null, "atPasteRTFformat"));

            ControlsManager.AddDescriptor("PasteTEXTformat", new RibbonControlDescriptor(
                "PasteTEXTformat", null, null, "btPasteTEXTformat", "miPasteTEXTformat", null, null, "atPasteTEXTformat"));

            ControlsManager.AddDescriptor("PasteHTMLformat", new RibbonControlDescriptor(
                "PasteHTMLformat", null, null, "btPasteHTMLformat", "miPasteHTMLformat", null, null, "atPasteHTMLformat"));

            ControlsManager.AddDescriptor("PastePNGformat", new RibbonControlDescriptor(
                "PastePNGformat", null, null, "btPastePNGformat", "miPastePNGformat", null, null, "atPastePNGformat"));

            ControlsManager.AddDescriptor("PasteJPGformat", new RibbonControlDescriptor(
                "PasteJPGformat", null, null, "btPasteJPGformat", "miPasteJPGformat", null, null, "atPasteJPGformat"));

            ControlsManager.AddDescriptor("PasteGIFformat", new RibbonControlDescriptor(
                "PasteGIFformat", null, null, "btPasteGIFformat", "miPasteGIFformat", null, null, "atPasteGIFformat"));

            ControlsManager.AddDescriptor("PasteBMPformat", new RibbonControlDescriptor(
                "PasteBMPformat", null, null, "btPasteBMPformat", "miPasteBMPformat", null, null, "atPasteBMPformat"));

            ControlsManager.AddDescriptor("PasteEMFformat", new RibbonControlDescriptor(
                "PasteEMFformat", null, null, "btPasteEMFformat", "miPasteEMFformat", null, null, "atPasteEMFformat"));

            // PasteEMF2PNGformat follows the same rule, with every key formed from its full name,
            // including the 2.
            ControlsManager.AddDescriptor("PasteEMF2PNGformat", new RibbonControlDescriptor(
                "PasteEMF2PNGformat", null, null, "btPasteEMF2PNGformat", "miPasteEMF2PNGformat", null, null, "atPasteEMF2PNGformat"));

            ControlsManager.AddDescriptor("PasteSVGformat", new RibbonControlDescriptor(
                "PasteSVGformat", null, null, "btPasteSVGformat", "miPasteSVGformat", null, null, "atPasteSVGformat"));

            // The two InsertCells paste entries drop Paste from their name pair.
            // InsertCellsBottomPaste yields InsertCellsBottom and InsertCellsBottom_large, while
            // its tt, td, bt, mi and at keys keep the full name.
            ControlsManager.AddDescriptor("InsertCellsBottomPaste", new RibbonControlDescriptor(
                "InsertCellsBottomPaste", "ttInsertCellsBottomPaste", "tdInsertCellsBottomPaste", "btInsertCellsBottomPaste", "miInsertCellsBottomPaste", "InsertCellsBottom", "InsertCellsBottom_large", "atInsertCellsBottomPaste"));

            ControlsManager.AddDescriptor("InsertCellsRightPaste", new RibbonControlDescriptor(
                "InsertCellsRightPaste", "ttInsertCellsRightPaste", "tdInsertCellsRightPaste", "btInsertCellsRightPaste", "miInsertCellsRightPaste", "InsertCellsRight", "InsertCellsRight_large", "atInsertCellsRightPaste"));

            // The fourth slot repeats the mi key (miDataHideDetail) in place of a bt key.
            // DataShowDetail further down uses the same arrangement.
            ControlsManager.AddDescriptor("DataHideDetail", new RibbonControlDescriptor(
                "DataHideDetail", "ttDataHideDetail", "tdDataHideDetail", "miDataHideDetail", "miDataHideDetail", "DataHideDetail", "DataHideDetail_large", "atDataHideDetail"));

            // InsertTable puts miInsertTable in both the fourth and fifth slots, and its sixth
            // slot is InsertTableXxY rather than the control name.
            ControlsManager.AddDescriptor("InsertTable", new RibbonControlDescriptor(
                    "InsertTable", "ttInsertTable", "tdInsertTable", "miInsertTable", "miInsertTable", "InsertTableXxY", "InsertTable_large", "atInsertTable"));

            // InsertChartInNewSheet uses the same name in its pair and mi in both the fourth and
            // fifth slots.
            ControlsManager.AddDescriptor("InsertChartInNewSheet", new RibbonControlDescriptor(
                "InsertChartInNewSheet", "ttInsertChartInNewSheet", "tdInsertChartInNewSheet", "miInsertChartInNewSheet", "miInsertChartInNewSheet", "InsertChartInNewSheet", "InsertChartInNewSheet_large", "atInsertChartInNewSheet"));

            // These slots are the same as Comment's, but this call passes only the key and the
            // descriptor to AddDescriptor, without Comment's extra true.
            ControlsManager.AddDescriptor("InsertComment", new RibbonControlDescriptor(
                "InsertComment", "ttInsertComment", "tdInsertComment", "miComment", "miComment", "AddNewComment", "AddNewComment_large", "atInsertComment"));

            // LayoutMenuScaling passes false as the ninth argument. Its sixth slot,
            // LayoutMenuScaling, is reused by NoPintScaling further down.
            ControlsManager.AddDescriptor("LayoutMenuScaling", new RibbonControlDescriptor(
                "LayoutMenuScaling", "ttLayoutMenuScaling", "tdLayoutMenuScaling", "miLayoutMenuScaling", "miLayoutMenuScaling",
                "LayoutMenuScaling", "LayoutMenuScaling_large", "atLayoutMenuScaling", false));

            // The sixth slot is PageSetup rather than LayoutMenuPageSetup, while the seventh keeps
            // the full name with _large.
            ControlsManager.AddDescriptor("LayoutMenuPageSetup", new RibbonControlDescriptor(
                "LayoutMenuPageSetup", "ttLayoutMenuPageSetup", "tdLayoutMenuPageSetup", "miLayoutMenuPageSetup", "miLayoutMenuPageSetup",
                "PageSetup", "LayoutMenuPageSetup_large", "atLayoutMenuPageSetup"));

            // InserFunction forms all its keys from that spelling. Its sixth slot is reused by the
            // separately keyed InsertFunction entry further down.
            ControlsManager.AddDescriptor("InserFunction", new RibbonControlDescriptor(
                "InserFunction", "ttInserFunction", "tdInserFunction", "miInserFunction", "miInserFunction", "InserFunction", "InserFunction_large", "atInserFunction"));

            // AddName is a plain full entry with mi in the fourth and fifth slots, the pair
            // AddName/AddName_large and atAddName.
            ControlsManager.AddDescriptor("AddName", new RibbonControlDescriptor(
                "AddName", "ttAddName", "tdAddName", "miAddName", "miAddName", "AddName", "AddName_large", "atAddName"));

            // The key is CreateNamesFromSelection, but the slot strings come from
            // DefineNamesFromSelection. The eighth slot is null, so unlike its neighbours there is
            // no at key.
            ControlsManager.AddDescriptor("CreateNamesFromSelection", new RibbonControlDescriptor(
                "CreateNamesFromSelection", "ttDefineNamesFromSelection", "tdDefineNamesFromSelection", "miDefineNamesFromSelection", "miDefineNamesFromSelection", "DefineNamesFromSelection", "DefineNamesFromSelection_large", null));

            ControlsManager.AddDescriptor("NameManager", new RibbonControlDescriptor(
                "NameManager", "ttNameManager", "tdNameManager", "miNameManager", "miNameManager", "NameManager", "NameManager_large", "atNameManager"));

            // NameManager and Recalculate both use mi in the fourth slot and name every other slot
            // after themselves.
            ControlsManager.AddDescriptor("Recalculate", new RibbonControlDescriptor(
                "Recalculate", "ttRecalculate", "tdRecalculate", "miRecalculate", "miRecalculate", "Recalculate", "Recalculate_large", "atRecalculate"));


            // The sixth slot is AutoSumSplitButton, not Sum. The later Average, Count, Max, Min
            // and Median entries pass null there.
            ControlsManager.AddDescriptor("Sum", new RibbonControlDescriptor(
                "Sum", "ttSum", "tdSum", "miSum", "miSum", "AutoSumSplitButton", "Sum_large", "atSum"));

            // DataGroup names its own tt, td, mi and at keys, but its pair
            // DataGroup/DataGroup_large is the one GroupRows, GroupColumns and PivotFieldGroupBy
            // also use.
            ControlsManager.AddDescriptor("DataGroup", new RibbonControlDescriptor(
                "DataGroup", "ttDataGroup", "tdDataGroup", "miDataGroup", "miDataGroup", "DataGroup", "DataGroup_large", "atDataGroup"));

            // DataUngroup shares its pair with UngroupRows, UngroupColumns and PivotFieldUngroup,
            // and every key is its own.
            ControlsManager.AddDescriptor("DataUngroup", new RibbonControlDescriptor(
                "DataUngroup", "ttDataUngroup", "tdDataUngroup", "miDataUngroup", "miDataUngroup", "DataUngroup", "DataUngroup_large", "atDataUngroup"));

            // UngroupClearOutlines and DataSubtotal follow the mi-in-fourth-slot form and use
            // self-named pairs.
            ControlsManager.AddDescriptor("UngroupClearOutlines", new RibbonControlDescriptor(
                "UngroupClearOutlines", "ttUngroupClearOutlines", "tdUngroupClearOutlines", "miUngroupClearOutlines", "miUngroupClearOutlines", "UngroupClearOutlines", "UngroupClearOutlines_large", "atUngroupClearOutlines"));

            ControlsManager.AddDescriptor("DataSubtotal", new RibbonControlDescriptor(
                "DataSubtotal", "ttDataSubtotal", "tdDataSubtotal", "miDataSubtotal", "miDataSubtotal", "DataSubtotal", "DataSubtotal_large", "atDataSubtotal"));

            // DataShowDetail matches DataHideDetail in shape, and every slot is derived from its
            // own name.
            ControlsManager.AddDescriptor("DataShowDetail", new RibbonControlDescriptor(
                "DataShowDetail", "ttDataShowDetail", "tdDataShowDetail", "miDataShowDetail", "miDataShowDetail", "DataShowDetail", "DataShowDetail_large", "atDataShowDetail"));

            // EditComment has a complete self-named set, unlike the comment commands that follow
            // it.
            ControlsManager.AddDescriptor("EditComment", new RibbonControlDescriptor(
                "EditComment", "ttEditComment", "tdEditComment", "miEditComment", "miEditComment", "EditComment", "EditComment_large", "atEditComment"));

            // DeleteComment has ReviewDeleteCommentBalloon as its sixth slot and null as its
            // seventh. ClearComments passes the same sixth slot but adds ClearComments_large.
            ControlsManager.AddDescriptor("DeleteComment", new RibbonControlDescriptor(
                "DeleteComment", "ttDeleteComment", "tdDeleteComment", "miDeleteComment", "miDeleteComment", "ReviewDeleteCommentBalloon", null, "atDeleteComment"));

            // PrevComment and NextComment also leave the seventh slot null and take their sixth
            // from the ReviewPrevCommentBalloon and ReviewNextCommentBalloon names.
            ControlsManager.AddDescriptor("PrevComment", new RibbonControlDescriptor(
                "PrevComment", "ttPrevComment", "tdPrevComment", "miPrevComment", "miPrevComment", "ReviewPrevCommentBalloon", null, "atPrevComment"));

            ControlsManager.AddDescriptor("NextComment", new RibbonControlDescriptor(
                "NextComment", "ttNextComment", "tdNextComment", "miNextComment", "miNextComment", "ReviewNextCommentBalloon", null, "atNextComment"));

            // ProtectSheet and UnProtectSheet are a pair of separate entries with parallel
            // self-named keys. No slot is shared between them.
            ControlsManager.AddDescriptor("ProtectSheet", new RibbonControlDescriptor(
                "ProtectSheet", "ttProtectSheet", "tdProtectSheet", "miProtectSheet", "miProtectSheet", "ProtectSheet", "ProtectSheet_large", "atProtectSheet"));

            ControlsManager.AddDescriptor("UnProtectSheet", new RibbonControlDescriptor(
                "UnProtectSheet", "ttUnProtectSheet", "tdUnProtectSheet", "miUnProtectSheet", "miUnProtectSheet", "UnProtectSheet", "UnProtectSheet_large", "atUnProtectSheet"));

            // ZoomUI and Freeze are plain mi-in-fourth-slot entries with no ninth argument.
            ControlsManager.AddDescriptor("ZoomUI", new RibbonControlDescriptor(
                "ZoomUI", "ttZoomUI", "tdZoomUI", "miZoomUI", "miZoomUI", "ZoomUI", "ZoomUI_large", "atZoomUI"));

            ControlsManager.AddDescriptor("Freeze", new RibbonControlDescriptor(
                "Freeze", "ttFreeze", "tdFreeze", "miFreeze", "miFreeze", "Freeze", "Freeze_large", "atFreeze"));

            // The sixth slot Gridlines is reused by MenuGridlines, whose seventh slot is
            // MenuGridlines_large rather than Gridlines_large.
            ControlsManager.AddDescriptor("Gridlines", new RibbonControlDescriptor(
                "Gridlines", "ttGridlines", "tdGridlines", "miGridlines", "miGridlines", "Gridlines", "Gridlines_large", "atGridlines"));

            // Headings shares its sixth slot with PrintHeadings further down, which pairs it with
            // PrintHeadings_large.
            ControlsManager.AddDescriptor("Headings", new RibbonControlDescriptor(
                "Headings", "ttHeadings", "tdHeadings", "miHeadings", "miHeadings", "Headings", "Headings_large", "atHeadings"));

            // RTLSheetOrientation forms every slot from its own name in the mi-in-fourth-slot
            // form.
            ControlsManager.AddDescriptor("RTLSheetOrientation", new RibbonControlDescriptor(
                "RTLSheetOrientation", "ttRTLSheetOrientation", "tdRTLSheetOrientation", "miRTLSheetOrientation", "miRTLSheetOrientation", "RTLSheetOrientation", "RTLSheetOrientation_large", "atRTLSheetOrientation"));

            // InsertPicture's sixth slot is also SaveAsPicture's sixth slot, and each has its own
            // _large name.
            ControlsManager.AddDescriptor("InsertPicture", new RibbonControlDescriptor(
                "InsertPicture", "ttInsertPicture", "tdInsertPicture", "miInsertPicture", "miInsertPicture", "InsertPicture", "InsertPicture_large", "atInsertPicture"));

            ControlsManager.AddDescriptor("InsertOnlinePicture", new RibbonControlDescriptor(
                "InsertOnlinePicture", "ttInsertOnlinePicture", "tdInsertOnlinePicture", "miInsertOnlinePicture", "miInsertOnlinePicture", "InsertOnlinePicture", "InsertOnlinePicture_large", "atInsertOnlinePicture"));

            // The pair here is EnableSync/EnableSync_large rather than a name derived from
            // InsertHyperlink, while every other key is derived from InsertHyperlink.
            ControlsManager.AddDescriptor("InsertHyperlink", new RibbonControlDescriptor(
                "InsertHyperlink", "ttInsertHyperlink", "tdInsertHyperlink", "miInsertHyperlink", "miInsertHyperlink", "EnableSync", "EnableSync_large", "atInsertHyperlink"));

            // LayoutMenuMargins and LayoutMenuOrientation pass false as the ninth argument, as the
            // menu entries do. The entry after them, LayoutMenuSize, passes none.
            ControlsManager.AddDescriptor("LayoutMenuMargins", new RibbonControlDescriptor(
                "LayoutMenuMargins", "ttLayoutMenuMargins", "tdLayoutMenuMargins", "miLayoutMenuMargins", "miLayoutMenuMargins", 
                "LayoutMenuMargins", "LayoutMenuMargins_large", "atLayoutMenuMargins", false));

            ControlsManager.AddDescriptor("LayoutMenuOrientation", new RibbonControlDescriptor(
                "LayoutMenuOrientation", "ttLayoutMenuOrientation", "tdLayoutMenuOrientation", "miLayoutMenuOrientation", "miLayoutMenuOrientation", 
                "LayoutMenuOrientation", "LayoutMenuOrientation_large", "atLayoutMenuOrientation", false ));

            // LayoutMenuSize is the only one of these three layout-menu entries built through the
            // eight-argument form.
            ControlsManager.AddDescriptor("LayoutMenuSize", new RibbonControlDescriptor(
                "LayoutMenuSize", "ttLayoutMenuSize", "tdLayoutMenuSize", "miLayoutMenuSize", "miLayoutMenuSize", "LayoutMenuSize", "LayoutMenuSize_large", "atLayoutMenuSize"));

            // FormatTable has btFormatTable and miFormatTable, but its sixth slot is
            // OpenFormatShapeDialogContextMenu, which is close to FormatShapeSideBar's sixth slot
            // but not the same.
            ControlsManager.AddDescriptor("FormatTable", new RibbonControlDescriptor(
                "FormatTable", "ttFormatTable", "tdFormatTable", "btFormatTable", "miFormatTable", "OpenFormatShapeDialogContextMenu", "FormatTable_large", "atFormatTable"));

            // SelectAll uses SelectAllImage and SelectAllImage_large as its pair instead of its
            // own name.
            ControlsManager.AddDescriptor("SelectAll", new RibbonControlDescriptor(
                "SelectAll", "ttSelectAll", "tdSelectAll", "btSelectAll", "miSelectAll", "SelectAllImage", "SelectAllImage_large", "atSelectAll"));

            // The seven SumbarizePivotValueField entries that start here pass null in the sixth
            // slot but a _large name in the seventh, so only the second name of the pair is set.
            ControlsManager.AddDescriptor("SumbarizePivotValueField", new RibbonControlDescriptor(
                "SumbarizePivotValueField", "ttSumbarizePivotValueField", "tdSumbarizePivotValueField", "btSumbarizePivotValueField", "miSumbarizePivotValueField", null, "SumbarizePivotValueField_large", "atSumbarizePivotValueField"));

            // Each By variant forms every key from its full name. For example, BySum yields
            // ttSumbarizePivotValueFieldBySum through atSumbarizePivotValueFieldBySum, and the
            // seventh slot is SumbarizePivotValueFieldBySum_large.
            ControlsManager.AddDescriptor("SumbarizePivotValueFieldBySum", new RibbonControlDescriptor(
                "SumbarizePivotValueFieldBySum", "ttSumbarizePivotValueFieldBySum", "tdSumbarizePivotValueFieldBySum", "btSumbarizePivotValueFieldBySum", "miSumbarizePivotValueFieldBySum", null, "SumbarizePivotValueFieldBySum_large", "atSumbarizePivotValueFieldBySum"));

            ControlsManager.AddDescriptor("SumbarizePivotValueFieldByCount", new RibbonControlDescriptor(
                "SumbarizePivotValueFieldByCount", "ttSumbarizePivotValueFieldByCount", "tdSumbarizePivotValueFieldByCount", "btSumbarizePivotValueFieldByCount", "miSumbarizePivotValueFieldByCount", null, "SumbarizePivotValueFieldByCount_large", "atSumbarizePivotValueFieldByCount"));

            ControlsManager.AddDescriptor("SumbarizePivotValueFieldByAverage", new RibbonControlDescriptor(
                "SumbarizePivotValueFieldByAverage", "ttSumbarizePivotValueFieldByAverage", "tdSumbarizePivotValueFieldByAverage", "btSumbarizePivotValueFieldByAverage", "miSumbarizePivotValueFieldByAverage", null, "SumbarizePivotValueFieldByAverage_large", "atSumbarizePivotValueFieldByAverage"));

            ControlsManager.AddDescriptor("SumbarizePivotValueFieldByMax", new RibbonControlDescriptor(
                "SumbarizePivotValueFieldByMax", "ttSumbarizePivotValueFieldByMax", "tdSumbarizePivotValueFieldByMax", "btSumbarizePivotValueFieldByMax", "miSumbarizePivotValueFieldByMax", null, "SumbarizePivotValueFieldByMax_large", "atSumbarizePivotValueFieldByMax"));

            ControlsManager.AddDescriptor("SumbarizePivotValueFieldByMin", new RibbonControlDescriptor(
                "SumbarizePivotValueFieldByMin", "ttSumbarizePivotValueFieldByMin", "tdSumbarizePivotValueFieldByMin", "btSumbarizePivotValueFieldByMin", "miSumbarizePivotValueFieldByMin", null, "SumbarizePivotValueFieldByMin_large", "atSumbarizePivotValueFieldByMin"));

            ControlsManager.AddDescriptor("SumbarizePivotValueFieldByProduct", new RibbonControlDescriptor(
                "SumbarizePivotValueFieldByProduct", "ttSumbarizePivotValueFieldByProduct", "tdSumbarizePivotValueFieldByProduct", "btSumbarizePivotValueFieldByProduct", "miSumbarizePivotValueFieldByProduct", null, "SumbarizePivotValueFieldByProduct_large", "atSumbarizePivotValueFieldByProduct"));

            // MoreSummarizingOptions has the same shape as the Sumbarize entries, with a null
            // sixth slot and a set seventh slot.
            ControlsManager.AddDescriptor("MoreSummarizingOptions", new RibbonControlDescriptor(
                "MoreSummarizingOptions", "ttMoreSummarizingOptions", "tdMoreSummarizingOptions", "btMoreSummarizingOptions", "miMoreSummarizingOptions", null, "MoreSummarizingOptions_large", "atMoreSummarizingOptions"));

            // The fifth slot is miOpenFormatShapeContextMenu rather than miFormatShapeSideBar, and
            // the sixth is OpenFormatShapeDialogContextMenuPicture.
            ControlsManager.AddDescriptor("FormatShapeSideBar", new RibbonControlDescriptor(
                "FormatShapeSideBar", "ttFormatShapeSideBar", "tdFormatShapeSideBar", "btFormatShapeSideBar", "miOpenFormatShapeContextMenu", "OpenFormatShapeDialogContextMenuPicture", "FormatShapeSideBar_large", "atFormatShapeSideBar"));

            // LineBegin and LineEnd pass false as the ninth argument, as do the line-end entries
            // below them.
            ControlsManager.AddDescriptor("LineBegin", new RibbonControlDescriptor(
                "LineBegin", "ttLineBegin", "tdLineBegin", "btLineBegin", "miLineBegin", "LineBegin", "LineBegin_large", "atLineBegin", false));

            ControlsManager.AddDescriptor("LineEnd", new RibbonControlDescriptor(
                "LineEnd", "ttLineEnd", "tdLineEnd", "btLineEnd", "miLineEnd", "LineEnd", "LineEnd_large", "atLineEnd", false));

            // Apart from the key, LineNoneLeft differs from LineNone only in the third slot,
            // tdLineNoneLeft against tdLineNone. Its tt, bt, mi, at keys and the
            // LineNone/LineNone_large pair are the same.
            ControlsManager.AddDescriptor("LineNoneLeft", new RibbonControlDescriptor(
                "LineNoneLeft", "ttLineNone", "tdLineNoneLeft", "btLineNone", "miLineNone", "LineNone", "LineNone_large", "atLineNone", false));

            // The Left variants take sixth slots ending in _Start (LE_OVAL_Start and so on) with a
            // null seventh slot and false ninth. Each keeps its own tt, td, bt, mi and at keys.
            ControlsManager.AddDescriptor("LineCircleLeft", new RibbonControlDescriptor(
                "LineCircleLeft", "ttLineCircleLeft", "tdLineCircleLeft", "btLineCircleLeft", "miLineCircleLeft", "LE_OVAL_Start", null, "atLineCircleLeft", false));

            ControlsManager.AddDescriptor("LineDiamondLeft", new RibbonControlDescriptor(
                "LineDiamondLeft", "ttLineDiamondLeft", "tdLineDiamondLeft", "btLineDiamondLeft", "miLineDiamondLeft", "LE_DIAMOND_Start", null, "atLineDiamondLeft", false));

            ControlsManager.AddDescriptor("LineOpenArrowLeft", new RibbonControlDescriptor(
                "LineOpenArrowLeft", "ttLineOpenArrowLeft", "tdLineOpenArrowLeft", "btLineOpenArrowLeft", "miLineOpenArrowLeft", "LE_ARROW_Start", null, "atLineOpenArrowLeft", false));

            ControlsManager.AddDescriptor("LineClosedArrowLeft", new RibbonControlDescriptor(
                "LineClosedArrowLeft", "ttLineClosedArrowLeft", "tdLineClosedArrowLeft", "btLineClosedArrowLeft", "miLineClosedArrowLeft", "LE_TRIANGLE_Start", null, "atLineClosedArrowLeft", false));

            ControlsManager.AddDescriptor("LineStealthLeft", new RibbonControlDescriptor(
                "LineStealthLeft", "ttLineStealthLeft", "tdLineStealthLeft", "btLineStealthLeft", "miLineStealthLeft", "LE_STEALTH_Start", null, "atLineStealthLeft", false));

            // The second group of line-end entries has no Left suffix. It pairs with the group
            // above one to one: LineCircle with LineCircleLeft, and so on.
            ControlsManager.AddDescriptor("LineNone", new RibbonControlDescriptor(
                "LineNone", "ttLineNone", "tdLineNone", "btLineNone", "miLineNone", "LineNone", "LineNone_large", "atLineNone", false));

            // These entries use sixth slots ending in _End where their Left counterparts use
            // _Start. LineCircle, for example, has LE_OVAL_End and LineCircleLeft has
            // LE_OVAL_Start.
            ControlsManager.AddDescriptor("LineCircle", new RibbonControlDescriptor(
                "LineCircle", "ttLineCircle", "tdLineCircle", "btLineCircle", "miLineCircle", "LE_OVAL_End", null, "atLineCircle", false));

            ControlsManager.AddDescriptor("LineDiamond", new RibbonControlDescriptor(
                "LineDiamond", "ttLineDiamond", "tdLineDiamond", "btLineDiamond", "miLineDiamond", "LE_DIAMOND_End", null, "atLineDiamond", false));

            ControlsManager.AddDescriptor("LineOpenArrow", new RibbonControlDescriptor(
                "LineOpenArrow", "ttLineOpenArrow", "tdLineOpenArrow", "btLineOpenArrow", "miLineOpenArrow", "LE_ARROW_End", null, "atLineOpenArrow", false));

            ControlsManager.AddDescriptor("LineClosedArrow", new RibbonControlDescriptor(
                "LineClosedArrow", "ttLineClosedArrow", "tdLineClosedArrow", "btLineClosedArrow", "miLineClosedArrow", "LE_TRIANGLE_End", null, "atLineClosedArrow", false));

            // LineStealth's eighth slot is atLineStealthRight. The other entries in this group use
            // their plain name there, as in atLineCircle.
            ControlsManager.AddDescriptor("LineStealth", new RibbonControlDescriptor(
                "LineStealth", "ttLineStealth", "tdLineStealth", "btLineStealth", "miLineStealth", "LE_STEALTH_End", null, "atLineStealthRight", false));

            // DataBars, ColorScales and ClearRules pass a null sixth slot, a _large seventh slot
            // and false as the ninth argument.
            ControlsManager.AddDescriptor("DataBars", new RibbonControlDescriptor(
                "DataBars", "ttDataBars", "tdDataBars", "btDataBars", "miDataBars", null, "DataBars_large", "atDataBars", false));

            ControlsManager.AddDescriptor("ColorScales", new RibbonControlDescriptor(
                "ColorScales", "ttColorScales", "tdColorScales", "btColorScales", "miColorScales", null, "ColorScales_large", "atColorScales", false));

            ControlsManager.AddDescriptor("ClearRules", new RibbonControlDescriptor(
                "ClearRules", "ttClearRules", "tdClearRules", "btClearRules", "miClearRules", null, "ClearRules_large", "atClearRules", false));

            // TabColor is a full self-named entry that passes false.
            ControlsManager.AddDescriptor("TabColor", new RibbonControlDescriptor(
                "TabColor", "ttTabColor", "tdTabColor", "btTabColor", "miTabColor", "TabColor", "TabColor_large", "atTabColor", false));

            // HideUnhide passes HideColumns as its sixth slot, the same value the HideColumn entry
            // uses, alongside its own HideUnhide_large.
            ControlsManager.AddDescriptor("HideUnhide", new RibbonControlDescriptor(
                "HideUnhide", "ttHideUnhide", "tdHideUnhide", "btHideUnhide", "miHideUnhide", "HideColumns", "HideUnhide_large", "atHideUnhide", false));

            // FindSelect uses FindReplace/FindReplace_large as its pair and passes false.
            ControlsManager.AddDescriptor("FindSelect", new RibbonControlDescriptor(
                "FindSelect", "ttFindSelect", "tdFindSelect", "btFindSelect", "miFindSelect", "FindReplace", "FindReplace_large", "atFindSelect", false));

            // SheetsFind passes true in the constructor's ninth position. Its pair is
            // Find/Find_large and its eighth slot is atFind, neither of which derives from
            // SheetsFind.
            ControlsManager.AddDescriptor("SheetsFind", new RibbonControlDescriptor(
                "SheetsFind", "ttSheetsFind", "tdSheetsFind", "btSheetsFind", "miSheetsFind", "Find", "Find_large", "atFind", true));

            // The five entries from RecordMacro to UndoRedoAll pass null in all seven string slots
            // after the name and true as the ninth argument. This leaves a name and the flag only.
            ControlsManager.AddDescriptor("RecordMacro", new RibbonControlDescriptor(
                "RecordMacro", null, null, null, null, null, null, null, true));

            ControlsManager.AddDescriptor("StopRecordMacro", new RibbonControlDescriptor(
                "StopRecordMacro", null, null, null, null, null, null, null, true));

            ControlsManager.AddDescriptor("ReplayMacro", new RibbonControlDescriptor(
                "ReplayMacro", null, null, null, null, null, null, null, true));

            ControlsManager.AddDescriptor("MacroDataCheckPoint", new RibbonControlDescriptor(
                "MacroDataCheckPoint", null, null, null, null, null, null, null, true));

            // UndoRedoAll closes the run of name-and-flag-only entries.
            ControlsManager.AddDescriptor("UndoRedoAll", new RibbonControlDescriptor(
                "UndoRedoAll", null, null, null, null, null, null, null, true));


            // R i b b o n   4 . 4


            ControlsManager.AddDescriptor("FormatCellsDialog", new RibbonControlDescriptor(
                "FormatCellsDialog", "ttFormatCellsDialog", "tdFormatCellsDialog", "btFormatCellsDialog", "miFormatCellsDialog", "FormatCellsDialog", "FormatCellsDialog_large", "atFormatCellsDialog"));

            // PivotFieldGroupBy and PivotFieldUngroup reuse the DataGroup and DataUngroup pairs
            // and have their own tt, td, bt, mi and at keys.
            ControlsManager.AddDescriptor("PivotFieldGroupBy", new RibbonControlDescriptor(
                "PivotFieldGroupBy", "ttPivotFieldGroupBy", "tdPivotFieldGroupBy", "btPivotFieldGroupBy", "miPivotFieldGroupBy", "DataGroup", "DataGroup_large", "atPivotFieldGroupBy"));

            ControlsManager.AddDescriptor("PivotFieldUngroup", new RibbonControlDescriptor(
                "PivotFieldUngroup", "ttPivotFieldUngroup", "tdPivotFieldUngroup", "btPivotFieldUngroup", "miPivotFieldUngroup", "DataUngroup", "DataUngroup_large", "atPivotFieldUngroup"));

            // The six formula-category entries from FinancialFormulas to MathsFormulas pass null
            // in the second and third slots but set bt, mi, at and a self-named pair.
            ControlsManager.AddDescriptor("FinancialFormulas", new RibbonControlDescriptor(
                "FinancialFormulas", null, null, "btFinancialFormulas", "miFinancialFormulas", "FinancialFormulas", "FinancialFormulas_large", "atFinancialFormulas"));

            ControlsManager.AddDescriptor("LogicalFormulas", new RibbonControlDescriptor(
                "LogicalFormulas", null, null, "btLogicalFormulas", "miLogicalFormulas", "LogicalFormulas", "LogicalFormulas_large", "atLogicalFormulas"));

            ControlsManager.AddDescriptor("TextFormulas", new RibbonControlDescriptor(
                "TextFormulas", null, null, "btTextFormulas", "miTextFormulas", "TextFormulas", "TextFormulas_large", "atTextFormulas"));

            ControlsManager.AddDescriptor("DateTimeFormulas", new RibbonControlDescriptor(
                "DateTimeFormulas", null, null, "btDateTimeFormulas", "miDateTimeFormulas", "DateTimeFormulas", "DateTimeFormulas_large", "atDateTimeFormulas"));

            ControlsManager.AddDescriptor("ReferenceFormulas", new RibbonControlDescriptor(
                "ReferenceFormulas", null, null, "btReferenceFormulas", "miReferenceFormulas", "ReferenceFormulas", "ReferenceFormulas_large", "atReferenceFormulas"));

            ControlsManager.AddDescriptor("MathsFormulas", new RibbonControlDescriptor(
                "MathsFormulas", null, null, "btMathsFormulas", "miMathsFormulas", "MathsFormulas", "MathsFormulas_large", "atMathsFormulas"));

            // The SortPivotFieldLabels entries use a short mi key in the fifth slot, such as
            // miSortAscending, and short pairs such as SortAscending. Their tt, td, bt and at keys
            // carry the full name.
            ControlsManager.AddDescriptor("SortPivotFieldLabelsAscending", new RibbonControlDescriptor(
                "SortPivotFieldLabelsAscending", "ttSortPivotFieldLabelsAscending", "tdSortPivotFieldLabelsAscending", "btSortPivotFieldLabelsAscending", "miSortAscending", "SortAscending", "SortAscending_large", "atSortPivotFieldLabelsAscending"));

            ControlsManager.AddDescriptor("SortPivotFieldLabelsDescending", new RibbonControlDescriptor(
                "SortPivotFieldLabelsDescending", "ttSortPivotFieldLabelsDescending", "tdSortPivotFieldLabelsDescending", "btSortPivotFieldLabelsDescending", "miSortDescending", "SortDescending", "SortDescending_large", "atSortPivotFieldLabelsDescending"));

            ControlsManager.AddDescriptor("SortPivotFieldLabelsSmallLarge", new RibbonControlDescriptor(
                "SortPivotFieldLabelsSmallLarge", "ttSortPivotFieldLabelsSmallLarge", "tdSortPivotFieldLabelsSmallLarge", "btSortPivotFieldLabelsSmallLarge", "miSortSmallLarge", "SortSmallLarge", "SortSmallLarge_large", "atSortPivotFieldLabelsSmallLarge"));

            ControlsManager.AddDescriptor("SortPivotFieldLabelsOldNew", new RibbonControlDescriptor(
                "SortPivotFieldLabelsOldNew", "ttSortPivotFieldLabelsOldNew", "tdSortPivotFieldLabelsOldNew", "btSortPivotFieldLabelsOldNew", "miSortOldNew", "SortOldNew", "SortOldNew_large", "atSortPivotFieldLabelsOldNew"));

            ControlsManager.AddDescriptor("SortPivotFieldLabelsLargeSmall", new RibbonControlDescriptor(
                "SortPivotFieldLabelsLargeSmall", "ttSortPivotFieldLabelsLargeSmall", "tdSortPivotFieldLabelsLargeSmall", "btSortPivotFieldLabelsLargeSmall", "miSortLargeSmall", "SortLargeSmall", "SortLargeSmall_large", "atSortPivotFieldLabelsLargeSmall"));

            ControlsManager.AddDescriptor("SortPivotFieldLabelsNewOld", new RibbonControlDescriptor(
                "SortPivotFieldLabelsNewOld", "ttSortPivotFieldLabelsNewOld", "tdSortPivotFieldLabelsNewOld", "btSortPivotFieldLabelsNewOld", "miSortNewOld", "SortNewOld", "SortNewOld_large", "atSortPivotFieldLabelsNewOld"));

            // PutCellColorOnTop, PutCellFontColorOnTop and SortByColor set the five key slots and
            // leave both pair slots null.
            ControlsManager.AddDescriptor("PutCellColorOnTop", new RibbonControlDescriptor(
                "PutCellColorOnTop", "ttPutCellColorOnTop", "tdPutCellColorOnTop", "btPutCellColorOnTop", "miPutCellColorOnTop", null, null, "atPutCellColorOnTop"));

            ControlsManager.AddDescriptor("PutCellFontColorOnTop", new RibbonControlDescriptor(
                "PutCellFontColorOnTop", "ttPutCellFontColorOnTop", "tdPutCellFontColorOnTop", "btPutCellFontColorOnTop", "miPutCellFontColorOnTop", null, null, "atPutCellFontColorOnTop"));

            ControlsManager.AddDescriptor("SortByColor", new RibbonControlDescriptor(
                "SortByColor", "ttSortByColor", "tdSortByColor", "btSortByColor", "miSortByColor", null, null, "atSortByColor"));

            // Arrange sets only the fifth slot, miArrange, and passes false, so every other slot
            // is null.
            ControlsManager.AddDescriptor("Arrange", new RibbonControlDescriptor(
                "Arrange", null, null, null, "miArrange", null, null, null, false));

            // ExportToPDF sets tt, td, bt and mi but passes null for both pair slots and the
            // eighth slot, with true as the ninth.
            ControlsManager.AddDescriptor("ExportToPDF", new RibbonControlDescriptor(
                "ExportToPDF", "ttExportToPDF", "tdExportToPDF", "btExportToPDF", "miExportToPDF", null, null, null, true));

            // LayoutLastUsedMargins shares LayoutMenuCustom_large with LayoutMenuLastMargin above,
            // but its sixth slot is its own name and it passes no ninth argument.
            ControlsManager.AddDescriptor("LayoutLastUsedMargins", new RibbonControlDescriptor(
                "LayoutLastUsedMargins", "ttLayoutLastUsedMargins", "tdLayoutLastUsedMargins", "btLayoutLastUsedMargins", "miLayoutLastUsedMargins",
                "LayoutLastUsedMargins", "LayoutMenuCustom_large", "atLayoutLastUsedMargins"));

            // DataValidation's pair, DataValidationImage/DataValidationImage_large, and its eighth
            // slot atDataValidation are reused unchanged by the DataValidations entry further
            // down.
            ControlsManager.AddDescriptor("DataValidation", new RibbonControlDescriptor(
                "DataValidation", "ttDataValidation", "tdDataValidation", "btDataValidation", "miDataValidation", "DataValidationImage", "DataValidationImage_large", "atDataValidation"));

            // The two AutoFit entries leave both pair slots null.
            ControlsManager.AddDescriptor("AutoFitRowHeight", new RibbonControlDescriptor(
                "AutoFitRowHeight", "ttAutoFitRowHeight", "tdAutoFitRowHeight", "btAutoFitRowHeight", "miAutoFitRowHeight", null, null, "atAutoFitRowHeight"));

            ControlsManager.AddDescriptor("AutoFitColumnWidth", new RibbonControlDescriptor(
                "AutoFitColumnWidth", "ttAutoFitColumnWidth", "tdAutoFitColumnWidth", "btAutoFitColumnWidth", "miAutoFitColumnWidth", null, null, "atAutoFitColumnWidth"));

            // ColumnWidth and RowHeight set the sixth slot, ColumnWidthIcon and RowHeightIcon, but
            // leave the seventh null.
            ControlsManager.AddDescriptor("ColumnWidth", new RibbonControlDescriptor(
                "ColumnWidth", "ttColumnWidth", "tdColumnWidth", "btColumnWidth", "miColumnWidth", "ColumnWidthIcon", null, "atColumnWidth"));

            ControlsManager.AddDescriptor("RowHeight", new RibbonControlDescriptor(
                "RowHeight", "ttRowHeight", "tdRowHeight", "btRowHeight", "miRowHeight", "RowHeightIcon", null, "atRowHeight"));


            // ClearAll uses ClearAllIcon and ClearAllIcon_large rather than its own name for the
            // pair.
            ControlsManager.AddDescriptor("ClearAll", new RibbonControlDescriptor(
                "ClearAll", "ttClearAll", "tdClearAll", "btClearAll", "miClearAll", "ClearAllIcon", "ClearAllIcon_large", "atClearAll"));

            // Every slot after the first is copied from SortPivotFieldLabelsSmallLarge. The Values
            // and Labels entries therefore differ only in their keys, and the next entry does the
            // same with LargeSmall.
            ControlsManager.AddDescriptor("SortPivotFieldValuesSmallLarge", new RibbonControlDescriptor(
                "SortPivotFieldValuesSmallLarge", "ttSortPivotFieldLabelsSmallLarge", "tdSortPivotFieldLabelsSmallLarge", "btSortPivotFieldLabelsSmallLarge", "miSortSmallLarge", "SortSmallLarge", "SortSmallLarge_large", "atSortPivotFieldLabelsSmallLarge"));

            ControlsManager.AddDescriptor("SortPivotFieldValuesLargeSmall", new RibbonControlDescriptor(
                "SortPivotFieldValuesLargeSmall", "ttSortPivotFieldLabelsLargeSmall", "tdSortPivotFieldLabelsLargeSmall", "btSortPivotFieldLabelsLargeSmall", "miSortLargeSmall", "SortLargeSmall", "SortLargeSmall_large", "atSortPivotFieldLabelsLargeSmall"));

            // The paste-special entries from PasteFormulas through PasteKeepSrcWidth pass a null
            // sixth slot and a self-named _large seventh slot.
            ControlsManager.AddDescriptor("PasteFormulas", new RibbonControlDescriptor(
                "PasteFormulas", "ttPasteFormulas", "tdPasteFormulas", "btPasteFormulas", "miPasteFormulas", null, "PasteFormulas_large", "atPasteFormulas"));

            ControlsManager.AddDescriptor("PasteFormulaAndNumberFormats", new RibbonControlDescriptor(
                "PasteFormulaAndNumberFormats", "ttPasteFormulaAndNumberFormats", "tdPasteFormulaAndNumberFormats", "btPasteFormulaAndNumberFormats", "miPasteFormulaAndNumberFormats", null, "PasteFormulaAndNumberFormats_large", "atPasteFormulaAndNumberFormats"));

            ControlsManager.AddDescriptor("PasteValues", new RibbonControlDescriptor(
                "PasteValues", "ttPasteValues", "tdPasteValues", "btPasteValues", "miPasteValues", null, "PasteValues_large", "atPasteValues"));

            ControlsManager.AddDescriptor("PasteValuesAndNumberFormats", new RibbonControlDescriptor(
                "PasteValuesAndNumberFormats", "ttPasteValuesAndNumberFormats", "tdPasteValuesAndNumberFormats", "btPasteValuesAndNumberFormats", "miPasteValuesAndNumberFormats", null, "PasteValuesAndNumberFormats_large", "atPasteValuesAndNumberFormats"));

            ControlsManager.AddDescriptor("PasteFormatting", new RibbonControlDescriptor(
                "PasteFormatting", "ttPasteFormatting", "tdPasteFormatting", "btPasteFormatting", "miPasteFormatting", null, "PasteFormatting_large", "atPasteFormatting"));

            ControlsManager.AddDescriptor("PasteComments", new RibbonControlDescriptor(
                "PasteComments", "ttPasteComments", "tdPasteComments", "btPasteComments", "miPasteComments", null, "PasteComments_large", "atPasteComments"));

            // PasteSpecial has the same shape as its neighbours. It shares no slot with
            // PasteSpecialOptions, which has only bt, mi and at keys.
            ControlsManager.AddDescriptor("PasteSpecial", new RibbonControlDescriptor(
                "PasteSpecial", "ttPasteSpecial", "tdPasteSpecial", "btPasteSpecial", "miPasteSpecial", null, "PasteSpecial_large", "atPasteSpecial"));

            ControlsManager.AddDescriptor("PasteKeepSrcWidth", new RibbonControlDescriptor(
                "PasteKeepSrcWidth", "ttPasteKeepSrcWidth", "tdPasteKeepSrcWidth", "btPasteKeepSrcWidth", "miPasteKeepSrcWidth", null, "PasteKeepSrcWidth_large", "atPasteKeepSrcWidth"));

            // LayoutMenuPageBreaks passes false. The three page-break commands after it pass no
            // ninth argument and leave the sixth slot null.
            ControlsManager.AddDescriptor("LayoutMenuPageBreaks", new RibbonControlDescriptor(
                "LayoutMenuPageBreaks", "ttLayoutMenuPageBreaks", "tdLayoutMenuPageBreaks", "btLayoutMenuPageBreaks", "miLayoutMenuPageBreaks",
                "LayoutMenuPageBreaks", "LayoutMenuPageBreaks_large", "atLayoutMenuPageBreaks", false));

            ControlsManager.AddDescriptor("InsertPageBreaks", new RibbonControlDescriptor(
                "InsertPageBreaks", "ttInsertPageBreaks", "tdInsertPageBreaks", "btInsertPageBreaks", "miInsertPageBreaks", null, "InsertPageBreaks_large", "atInsertPageBreaks"));

            ControlsManager.AddDescriptor("RemovePageBreaks", new RibbonControlDescriptor(
                "RemovePageBreaks", "ttRemovePageBreaks", "tdRemovePageBreaks", "btRemovePageBreaks", "miRemovePageBreaks", null, "RemovePageBreaks_large", "atRemovePageBreaks"));

            ControlsManager.AddDescriptor("ResetAllPageBreaks", new RibbonControlDescriptor(
                "ResetAllPageBreaks", "ttResetAllPageBreaks", "tdResetAllPageBreaks", "btResetAllPageBreaks", "miResetAllPageBreaks", null, "ResetAllPageBreaks_large", "atResetAllPageBreaks"));

            // FillDown's sixth slot is FillSplitButton, not FillDown, while its seventh slot is
            // FillDown_large.
            ControlsManager.AddDescriptor("FillDown", new RibbonControlDescriptor(
                "FillDown", "ttFillDown", "tdFillDown", "btFillDown", "miFillDown", "FillSplitButton", "FillDown_large", "atFillDown"));

            // ClearComments shares ReviewDeleteCommentBalloon with DeleteComment and adds
            // ClearComments_large in the seventh slot, which DeleteComment leaves null.
            ControlsManager.AddDescriptor("ClearComments", new RibbonControlDescriptor(
                "ClearComments", "ttClearComments", "tdClearComments", "btClearComments", "miClearComments", "ReviewDeleteCommentBalloon", "ClearComments_large", "atClearComments"));

            // NextSheet repeats every slot of ScrollToNextSheet under a different key, including
            // the ExpandIconRight sixth slot.
            ControlsManager.AddDescriptor("NextSheet", new RibbonControlDescriptor(
                "NextSheet", "ttNextSheet", "tdNextSheet", "btNextSheet", "miNextSheet", "ExpandIconRight", "NextSheet_large", "atNextSheet"));

            // PrintHeadings reuses the Headings sixth slot and has its own PrintHeadings_large.
            ControlsManager.AddDescriptor("PrintHeadings", new RibbonControlDescriptor(
                "PrintHeadings", "ttPrintHeadings", "tdPrintHeadings", "btPrintHeadings", "miPrintHeadings", "Headings", "PrintHeadings_large", "atPrintHeadings"));

            // NoPintScaling reuses LayoutMenuScaling as its sixth slot, and every other slot keeps
            // the NoPintScaling spelling.
            ControlsManager.AddDescriptor("NoPintScaling", new RibbonControlDescriptor(
                "NoPintScaling", "ttNoPintScaling", "tdNoPintScaling", "btNoPintScaling", "miNoPintScaling", "LayoutMenuScaling", "NoPintScaling_large", "atNoPintScaling"));

            // SetPrintArea's sixth slot is LayoutMenuPrintArea, and its remaining slots use
            // SetPrintArea.
            ControlsManager.AddDescriptor("SetPrintArea", new RibbonControlDescriptor(
                "SetPrintArea", "ttSetPrintArea", "tdSetPrintArea", "btSetPrintArea", "miSetPrintArea", "LayoutMenuPrintArea", "SetPrintArea_large", "atSetPrintArea"));


            // DeleteRow matches DeleteRowContextMenu slot for slot. Both pass the plural
            // DeleteRows as the sixth slot and the singular DeleteRow_large as the seventh.
            ControlsManager.AddDescriptor("DeleteRow", new RibbonControlDescriptor(
                "DeleteRow", "ttDeleteRow", "tdDeleteRow", "btDeleteRow", "miDeleteRow", "DeleteRows", "DeleteRow_large", "atDeleteRow"));

            ControlsManager.AddDescriptor("DeleteColumn", new RibbonControlDescriptor(
                "DeleteColumn", "ttDeleteColumn", "tdDeleteColumn", "btDeleteColumn", "miDeleteColumn", "DeleteColumns", "DeleteColumn_large", "atDeleteColumn"));

            // The row and column hide and unhide entries follow the same plural/singular split:
            // HideColumn has HideColumns and HideColumn_large, and UnHideColumn has UnHideColumns
            // and UnHideColumn_large.
            ControlsManager.AddDescriptor("HideColumn", new RibbonControlDescriptor(
                "HideColumn", "ttHideColumn", "tdHideColumn", "btHideColumn", "miHideColumn", "HideColumns", "HideColumn_large", "atHideColumn"));

            ControlsManager.AddDescriptor("UnHideColumn", new RibbonControlDescriptor(
                "UnHideColumn", "ttUnHideColumn", "tdUnHideColumn", "btUnHideColumn", "miUnHideColumn", "UnHideColumns", "UnHideColumn_large", "atUnHideColumn"));

            ControlsManager.AddDescriptor("UnHideRow", new RibbonControlDescriptor(
                "UnHideRow", "ttUnHideRow", "tdUnHideRow", "btUnHideRow", "miUnHideRow", "UnHideRows", "UnHideRow_large", "atUnHideRow"));

            // SaveAsPicture takes InsertPicture as its sixth slot, the value InsertPicture itself
            // uses, and adds SaveAsPicture_large.
            ControlsManager.AddDescriptor("SaveAsPicture", new RibbonControlDescriptor(
                    "SaveAsPicture", "ttSaveAsPicture", "tdSaveAsPicture", "btSaveAsPicture", "miSaveAsPicture", "InsertPicture", "SaveAsPicture_large", "atSaveAsPicture"));

            // InsertLineBreak leaves both pair slots null.
            ControlsManager.AddDescriptor("InsertLineBreak", new RibbonControlDescriptor(
                    "InsertLineBreak", "ttInsertLineBreak", "tdInsertLineBreak", "btInsertLineBreak", "miInsertLineBreak", null, null, "atInsertLineBreak"));

            ControlsManager.AddDescriptor("HideRow", new RibbonControlDescriptor(
                "HideRow", "ttHideRow", "tdHideRow", "btHideRow", "miHideRow", "HideRows", "HideRow_large", "atHideRow"));

            // Sort passes SortAscending, also the sixth slot of SortPivotFieldLabelsAscending,
            // with Sort_large as its seventh slot.
            ControlsManager.AddDescriptor("Sort", new RibbonControlDescriptor(
                "Sort", "ttSort", "tdSort", "btSort", "miSort", "SortAscending", "Sort_large", "atSort"));

            ControlsManager.AddDescriptor("TextFilters", new RibbonControlDescriptor(
                "TextFilters", "ttTextFilters", "tdTextFilters", "btTextFilters", "miTextFilters", null, null, "atTextFilters"));

            // MenuGridlines reuses the Gridlines sixth slot, so both entries share the first name
            // of the pair.
            ControlsManager.AddDescriptor("MenuGridlines", new RibbonControlDescriptor(
                "MenuGridlines", "ttMenuGridlines", "tdMenuGridlines", "btMenuGridlines", "miMenuGridlines", "Gridlines", "MenuGridlines_large", "atMenuGridlines"));

            ControlsManager.AddDescriptor("LayoutCustomMargins", new RibbonControlDescriptor(
                "LayoutCustomMargins", "ttLayoutCustomMargins", "tdLayoutCustomMargins", "btLayoutCustomMargins", "miLayoutCustomMargins", null, "LayoutCustomMargins_large", "atLayoutCustomMargins"));

            ControlsManager.AddDescriptor("LayoutCustomPaperSize", new RibbonControlDescriptor(
                "LayoutCustomPaperSize", "ttLayoutCustomPaperSize", "tdLayoutCustomPaperSize", "btLayoutCustomPaperSize", "miLayoutCustomPaperSize", null, "LayoutCustomPaperSize_large", "atLayoutCustomPaperSize"));

            // PrintGridlines uses PrintGridlinesImage as the sixth slot rather than reusing
            // Gridlines.
            ControlsManager.AddDescriptor("PrintGridlines", new RibbonControlDescriptor(
                "PrintGridlines", "ttPrintGridlines", "tdPrintGridlines", "btPrintGridlines", "miPrintGridlines", "PrintGridlinesImage", "PrintGridlines_large", "atPrintGridlines"));

            // The conditional-formatting rule entries from ClearRulesFromSelection through
            // HighlightCellRulles leave the sixth slot null and set a self-named _large seventh.
            ControlsManager.AddDescriptor("ClearRulesFromSelection", new RibbonControlDescriptor(
                "ClearRulesFromSelection", "ttClearRulesFromSelection", "tdClearRulesFromSelection", "btClearRulesFromSelection", "miClearRulesFromSelection", null, "ClearRulesFromSelection_large", "atClearRulesFromSelection"));

            ControlsManager.AddDescriptor("ManageRules", new RibbonControlDescriptor(
                "ManageRules", "ttManageRules", "tdManageRules", "btManageRules", "miManageRules", null, "ManageRules_large", "atManageRules"));

            ControlsManager.AddDescriptor("ClearRulesFromSheet", new RibbonControlDescriptor(
                "ClearRulesFromSheet", "ttClearRulesFromSheet", "tdClearRulesFromSheet", "btClearRulesFromSheet", "miClearRulesFromSheet", null, "ClearRulesFromSheet_large", "atClearRulesFromSheet"));

            ControlsManager.AddDescriptor("CustomFormulaRules", new RibbonControlDescriptor(
                "CustomFormulaRules", "ttCustomFormulaRules", "tdCustomFormulaRules", "btCustomFormulaRules", "miCustomFormulaRules", null, "CustomFormulaRules_large", "atCustomFormulaRules"));

            ControlsManager.AddDescriptor("TopBottomAverageRules", new RibbonControlDescriptor(
                "TopBottomAverageRules", "ttTopBottomAverageRules", "tdTopBottomAverageRules", "btTopBottomAverageRules", "miTopBottomAverageRules", null, "TopBottomAverageRules_large", "atTopBottomAverageRules"));

            // HighlightCellRulles forms each of its keys from that exact spelling.
            ControlsManager.AddDescriptor("HighlightCellRulles", new RibbonControlDescriptor(
                "HighlightCellRulles", "ttHighlightCellRulles", "tdHighlightCellRulles", "btHighlightCellRulles", "miHighlightCellRulles", null, "HighlightCellRulles_large", "atHighlightCellRulles"));

            ControlsManager.AddDescriptor("CustomScalingOptions", new RibbonControlDescriptor(
                "CustomScalingOptions", "ttCustomScalingOptions", "tdCustomScalingOptions", "btCustomScalingOptions", "miCustomScalingOptions", null, null, "atCustomScalingOptions"));

            // SortAndFilter is written on one line but has the same shape as its neighbours: a
            // null sixth slot and a _large seventh.
            ControlsManager.AddDescriptor("SortAndFilter", new RibbonControlDescriptor("SortAndFilter", "ttSortAndFilter", "tdSortAndFilter", "btSortAndFilter", "miSortAndFilter", null, "SortAndFilter_large", "atSortAndFilter"));

            // FormatButton and the two split-button entries after it pass null as the sixth slot.
            ControlsManager.AddDescriptor("FormatButton", new RibbonControlDescriptor(
                "FormatButton", "ttFormatButton", "tdFormatButton", "btFormatButton", "miFormatButton", null, "FormatButton_large", "atFormatButton"));

            ControlsManager.AddDescriptor("DeleteSplitButton", new RibbonControlDescriptor(
                "DeleteSplitButton", "ttDeleteSplitButton", "tdDeleteSplitButton", "btDeleteSplitButton", "miDeleteSplitButton", null, "DeleteSplitButton_large", "atDeleteSplitButton"));

            ControlsManager.AddDescriptor("InsertSplitButton", new RibbonControlDescriptor(
                "InsertSplitButton", "ttInsertSplitButton", "tdInsertSplitButton", "btInsertSplitButton", "miInsertSplitButton", null, "InsertSplitButton_large", "atInsertSplitButton"));

            // Average, Count, Max, Min and Median leave the sixth slot null and set only a _large
            // seventh, unlike Sum, which names AutoSumSplitButton there.
            ControlsManager.AddDescriptor("Average", new RibbonControlDescriptor(
                "Average", "ttAverage", "tdAverage", "btAverage", "miAverage", null, "Average_large", "atAverage"));

            ControlsManager.AddDescriptor("Count", new RibbonControlDescriptor(
                "Count", "ttCount", "tdCount", "btCount", "miCount", null, "Count_large", "atCount"));

            ControlsManager.AddDescriptor("Max", new RibbonControlDescriptor(
                "Max", "ttMax", "tdMax", "btMax", "miMax", null, "Max_large", "atMax"));

            ControlsManager.AddDescriptor("Min", new RibbonControlDescriptor(
                "Min", "ttMin", "tdMin", "btMin", "miMin", null, "Min_large", "atMin"));

            ControlsManager.AddDescriptor("Median", new RibbonControlDescriptor(
                "Median", "ttMedian", "tdMedian", "btMedian", "miMedian", null, "Median_large", "atMedian"));

            // PivotFieldClearFilters uses ClearFilter as its sixth slot.
            ControlsManager.AddDescriptor("PivotFieldClearFilters", new RibbonControlDescriptor(
                "PivotFieldClearFilters", "ttPivotFieldClearFilters", "tdPivotFieldClearFilters", "btPivotFieldClearFilters", "miPivotFieldClearFilters", "ClearFilter", "PivotFieldClearFilters_large", "atPivotFieldClearFilters"));

            // InsertFunction has its own tt, td, bt, mi and at keys and its own
            // InsertFunction_large, but its sixth slot is InserFunction, as in the earlier
            // InserFunction entry.
            ControlsManager.AddDescriptor("InsertFunction", new RibbonControlDescriptor(
                "InsertFunction", "ttInsertFunction", "tdInsertFunction", "btInsertFunction", "miInsertFunction", "InserFunction", "InsertFunction_large", "atInsertFunction"));

            // CommitEditing's sixth slot is Enter, and every other slot is derived from
            // CommitEditing.
            ControlsManager.AddDescriptor("CommitEditing", new RibbonControlDescriptor(
                "CommitEditing", "ttCommitEditing", "tdCommitEditing", "btCommitEditing", "miCommitEditing", "Enter", "CommitEditing_large", "atCommitEditing"));

            // SwitchLibThemeMode sets only bt and mi, with true as the ninth argument, and every
            // other slot is null.
            ControlsManager.AddDescriptor("SwitchLibThemeMode", new RibbonControlDescriptor(
                "SwitchLibThemeMode", null, null, "btSwitchLibThemeMode", "miSwitchLibThemeMode", null, null, null, true));

            #region "filter by value"

            // The filter-by-value entries set the tt, td, bt, mi and at keys from their own names
            // and leave both pair slots null, with no ninth argument.
            ControlsManager.AddDescriptor("EqualFilter", new RibbonControlDescriptor(
                "EqualFilter", "ttEqualFilter", "tdEqualFilter", "btEqualFilter", "miEqualFilter", null, null, "atEqualFilter"));

            ControlsManager.AddDescriptor("NotEqualFilter", new RibbonControlDescriptor(
                "NotEqualFilter", "ttNotEqualFilter", "tdNotEqualFilter", "btNotEqualFilter", "miNotEqualFilter", null, null, "atNotEqualFilter"));

            ControlsManager.AddDescriptor("GreaterFilter", new RibbonControlDescriptor(
                "GreaterFilter", "ttGreaterFilter", "tdGreaterFilter", "btGreaterFilter", "miGreaterFilter", null, null, "atGreaterFilter"));

            ControlsManager.AddDescriptor("GreaterOrEqualFilter", new RibbonControlDescriptor(
                "GreaterOrEqualFilter", "ttGreaterOrEqualFilter", "tdGreaterOrEqualFilter", "btGreaterOrEqualFilter", "miGreaterOrEqualFilter", null, null, "atGreaterOrEqualFilter"));

            ControlsManager.AddDescriptor("LessFilter", new RibbonControlDescriptor(
                "LessFilter", "ttLessFilter", "tdLessFilter", "btLessFilter", "miLessFilter", null, null, "atLessFilter"));

            ControlsManager.AddDescriptor("LessOrEqualFilter", new RibbonControlDescriptor(
                "LessOrEqualFilter", "ttLessOrEqualFilter", "tdLessOrEqualFilter", "btLessOrEqualFilter", "miLessOrEqualFilter", null, null, "atLessOrEqualFilter"));

            ControlsManager.AddDescriptor("BetweenFilter", new RibbonControlDescriptor(
                "BetweenFilter", "ttBetweenFilter", "tdBetweenFilter", "btBetweenFilter", "miBetweenFilter", null, null, "atBetweenFilter"));

            // Top10Filter forms its keys the same way, for example ttTop10Filter and
            // atTop10Filter.
            ControlsManager.AddDescriptor("Top10Filter", new RibbonControlDescriptor(
                "Top10Filter", "ttTop10Filter", "tdTop10Filter", "btTop10Filter", "miTop10Filter", null, null, "atTop10Filter"));

            ControlsManager.AddDescriptor("AboveAverageFilter", new RibbonControlDescriptor(
                "AboveAverageFilter", "ttAboveAverageFilter", "tdAboveAverageFilter", "btAboveAverageFilter", "miAboveAverageFilter", null, null, "atAboveAverageFilter"));

            ControlsManager.AddDescriptor("BelowAverageFilter", new RibbonControlDescriptor(
                "BelowAverageFilter", "ttBelowAverageFilter", "tdBelowAverageFilter", "btBelowAverageFilter", "miBelowAverageFilter", null, null, "atBelowAverageFilter"));

            ControlsManager.AddDescriptor("CustomFilter", new RibbonControlDescriptor(
                "CustomFilter", "ttCustomFilter", "tdCustomFilter", "btCustomFilter", "miCustomFilter", null, null, "atCustomFilter"));

            #endregion


            #region "filter by date"

            // Filters and DateFilters use the same five-key, no-pair shape as the value filters.
            ControlsManager.AddDescriptor("Filters", new RibbonControlDescriptor(
                "Filters", "ttFilters", "tdFilters", "btFilters", "miFilters", null, null, "atFilters"));

            ControlsManager.AddDescriptor("DateFilters", new RibbonControlDescriptor(
                "DateFilters", "ttDateFilters", "tdDateFilters", "btDateFilters", "miDateFilters", null, null, "atDateFilters"));

            // The date filters keep the five-key, no-pair shape. DateEqualFilter, for instance,
            // yields ttDateEqualFilter, tdDateEqualFilter, btDateEqualFilter, miDateEqualFilter
            // and atDateEqualFilter.
            ControlsManager.AddDescriptor("DateEqualFilter", new RibbonControlDescriptor(
                "DateEqualFilter", "ttDateEqualFilter", "tdDateEqualFilter", "btDateEqualFilter", "miDateEqualFilter", null, null, "atDateEqualFilter"));

            ControlsManager.AddDescriptor("DateBeforeFilter", new RibbonControlDescriptor(
                "DateBeforeFilter", "ttDateBeforeFilter", "tdDateBeforeFilter", "btDateBeforeFilter", "miDateBeforeFilter", null, null, "atDateBeforeFilter"));

            ControlsManager.AddDescriptor("DateAfterFilter", new RibbonControlDescriptor(
                "DateAfterFilter", "ttDateAfterFilter", "tdDateAfterFilter", "btDateAfterFilter", "miDateAfterFilter", null, null, "atDateAfterFilter"));

            ControlsManager.AddDescriptor("DateBetweenFilter", new RibbonControlDescriptor(
                "DateBetweenFilter", "ttDateBetweenFilter", "tdDateBetweenFilter", "btDateBetweenFilter", "miDateBetweenFilter", null, null, "atDateBetweenFilter"));

            // The relative-period date filters for day, week, month, quarter and year each get a
            // separate registration with their own keys. None shares a slot with another.
            ControlsManager.AddDescriptor("DateTomorrowFilter", new RibbonControlDescriptor(
                "DateTomorrowFilter", "ttDateTomorrowFilter", "tdDateTomorrowFilter", "btDateTomorrowFilter", "miDateTomorrowFilter", null, null, "atDateTomorrowFilter"));

            ControlsManager.AddDescriptor("DateTodayFilter", new RibbonControlDescriptor(
                "DateTodayFilter", "ttDateTodayFilter", "tdDateTodayFilter", "btDateTodayFilter", "miDateTodayFilter", null, null, "atDateTodayFilter"));

            ControlsManager.AddDescriptor("DateYesterdayFilter", new RibbonControlDescriptor(
                "DateYesterdayFilter", "ttDateYesterdayFilter", "tdDateYesterdayFilter", "btDateYesterdayFilter", "miDateYesterdayFilter", null, null, "atDateYesterdayFilter"));

            ControlsManager.AddDescriptor("DateNextWeekFilter", new RibbonControlDescriptor(
                "DateNextWeekFilter", "ttDateNextWeekFilter", "tdDateNextWeekFilter", "btDateNextWeekFilter", "miDateNextWeekFilter", null, null, "atDateNextWeekFilter"));

            ControlsManager.AddDescriptor("DateThisWeekFilter", new RibbonControlDescriptor(
                "DateThisWeekFilter", "ttDateThisWeekFilter", "tdDateThisWeekFilter", "btDateThisWeekFilter", "miDateThisWeekFilter", null, null, "atDateThisWeekFilter"));

            ControlsManager.AddDescriptor("DateLastWeekFilter", new RibbonControlDescriptor(
                "DateLastWeekFilter", "ttDateLastWeekFilter", "tdDateLastWeekFilter", "btDateLastWeekFilter", "miDateLastWeekFilter", null, null, "atDateLastWeekFilter"));

            ControlsManager.AddDescriptor("DateNextMonthFilter", new RibbonControlDescriptor(
                "DateNextMonthFilter", "ttDateNextMonthFilter", "tdDateNextMonthFilter", "btDateNextMonthFilter", "miDateNextMonthFilter", null, null, "atDateNextMonthFilter"));

            ControlsManager.AddDescriptor("DateThisMonthFilter", new RibbonControlDescriptor(
                "DateThisMonthFilter", "ttDateThisMonthFilter", "tdDateThisMonthFilter", "btDateThisMonthFilter", "miDateThisMonthFilter", null, null, "atDateThisMonthFilter"));

            ControlsManager.AddDescriptor("DateLastMonthFilter", new RibbonControlDescriptor(
                "DateLastMonthFilter", "ttDateLastMonthFilter", "tdDateLastMonthFilter", "btDateLastMonthFilter", "miDateLastMonthFilter", null, null, "atDateLastMonthFilter"));

            ControlsManager.AddDescriptor("DateNextQuarterFilter", new RibbonControlDescriptor(
                "DateNextQuarterFilter", "ttDateNextQuarterFilter", "tdDateNextQuarterFilter", "btDateNextQuarterFilter", "miDateNextQuarterFilter", null, null, "atDateNextQuarterFilter"));

            ControlsManager.AddDescriptor("DateThisQuarterFilter", new RibbonControlDescriptor(
                "DateThisQuarterFilter", "ttDateThisQuarterFilter", "tdDateThisQuarterFilter", "btDateThisQuarterFilter", "miDateThisQuarterFilter", null, null, "atDateThisQuarterFilter"));

            ControlsManager.AddDescriptor("DateLastQuarterFilter", new RibbonControlDescriptor(
                "DateLastQuarterFilter", "ttDateLastQuarterFilter", "tdDateLastQuarterFilter", "btDateLastQuarterFilter", "miDateLastQuarterFilter", null, null, "atDateLastQuarterFilter"));

            ControlsManager.AddDescriptor("DateNextYearFilter", new RibbonControlDescriptor(
                "DateNextYearFilter", "ttDateNextYearFilter", "tdDateNextYearFilter", "btDateNextYearFilter", "miDateNextYearFilter", null, null, "atDateNextYearFilter"));

            ControlsManager.AddDescriptor("DateThisYearFilter", new RibbonControlDescriptor(
                "DateThisYearFilter", "ttDateThisYearFilter", "tdDateThisYearFilter", "btDateThisYearFilter", "miDateThisYearFilter", null, null, "atDateThisYearFilter"));

            ControlsManager.AddDescriptor("DateLastYearFilter", new RibbonControlDescriptor(
                "DateLastYearFilter", "ttDateLastYearFilter", "tdDateLastYearFilter", "btDateLastYearFilter", "miDateLastYearFilter", null, null, "atDateLastYearFilter"));

            ControlsManager.AddDescriptor("DateYearToDateFilter", new RibbonControlDescriptor(
                "DateYearToDateFilter", "ttDateYearToDateFilter", "tdDateYearToDateFilter", "btDateYearToDateFilter", "miDateYearToDateFilter", null, null, "atDateYearToDateFilter"));

            ControlsManager.AddDescriptor("DateAllDatesInPeriodFilter", new RibbonControlDescriptor(
                "DateAllDatesInPeriodFilter", "ttDateAllDatesInPeriodFilter", "tdDateAllDatesInPeriodFilter", "btDateAllDatesInPeriodFilter", "miDateAllDatesInPeriodFilter", null, null, "atDateAllDatesInPeriodFilter"));

            // The four quarter filters DateQ1Filter to DateQ4Filter are separate entries that
            // differ only in the digit carried through every key.
            ControlsManager.AddDescriptor("DateQ1Filter", new RibbonControlDescriptor(
                "DateQ1Filter", "ttDateQ1Filter", "tdDateQ1Filter", "btDateQ1Filter", "miDateQ1Filter", null, null, "atDateQ1Filter"));

            ControlsManager.AddDescriptor("DateQ2Filter", new RibbonControlDescriptor(
                "DateQ2Filter", "ttDateQ2Filter", "tdDateQ2Filter", "btDateQ2Filter", "miDateQ2Filter", null, null, "atDateQ2Filter"));

            ControlsManager.AddDescriptor("DateQ3Filter", new RibbonControlDescriptor(
                "DateQ3Filter", "ttDateQ3Filter", "tdDateQ3Filter", "btDateQ3Filter", "miDateQ3Filter", null, null, "atDateQ3Filter"));

            ControlsManager.AddDescriptor("DateQ4Filter", new RibbonControlDescriptor(
                "DateQ4Filter", "ttDateQ4Filter", "tdDateQ4Filter", "btDateQ4Filter", "miDateQ4Filter", null, null, "atDateQ4Filter"));

            // The twelve month filters from DateJanFilter to DateDecFilter use three-letter month
            // names in every key.
            ControlsManager.AddDescriptor("DateJanFilter", new RibbonControlDescriptor(
                "DateJanFilter", "ttDateJanFilter", "tdDateJanFilter", "btDateJanFilter", "miDateJanFilter", null, null, "atDateJanFilter"));

            ControlsManager.AddDescriptor("DateFebFilter", new RibbonControlDescriptor(
                "DateFebFilter", "ttDateFebFilter", "tdDateFebFilter", "btDateFebFilter", "miDateFebFilter", null, null, "atDateFebFilter"));

            ControlsManager.AddDescriptor("DateMarFilter", new RibbonControlDescriptor(
                "DateMarFilter", "ttDateMarFilter", "tdDateMarFilter", "btDateMarFilter", "miDateMarFilter", null, null, "atDateMarFilter"));

            ControlsManager.AddDescriptor("DateAprFilter", new RibbonControlDescriptor(
                "DateAprFilter", "ttDateAprFilter", "tdDateAprFilter", "btDateAprFilter", "miDateAprFilter", null, null, "atDateAprFilter"));

            ControlsManager.AddDescriptor("DateMayFilter", new RibbonControlDescriptor(
                "DateMayFilter", "ttDateMayFilter", "tdDateMayFilter", "btDateMayFilter", "miDateMayFilter", null, null, "atDateMayFilter"));

            ControlsManager.AddDescriptor("DateJunFilter", new RibbonControlDescriptor(
                "DateJunFilter", "ttDateJunFilter", "tdDateJunFilter", "btDateJunFilter", "miDateJunFilter", null, null, "atDateJunFilter"));

            ControlsManager.AddDescriptor("DateJulFilter", new RibbonControlDescriptor(
                "DateJulFilter", "ttDateJulFilter", "tdDateJulFilter", "btDateJulFilter", "miDateJulFilter", null, null, "atDateJulFilter"));

            ControlsManager.AddDescriptor("DateAugFilter", new RibbonControlDescriptor(
                "DateAugFilter", "ttDateAugFilter", "tdDateAugFilter", "btDateAugFilter", "miDateAugFilter", null, null, "atDateAugFilter"));

            ControlsManager.AddDescriptor("DateSepFilter", new RibbonControlDescriptor(
                "DateSepFilter", "ttDateSepFilter", "tdDateSepFilter", "btDateSepFilter", "miDateSepFilter", null, null, "atDateSepFilter"));

            ControlsManager.AddDescriptor("DateOctFilter", new RibbonControlDescriptor(
                "DateOctFilter", "ttDateOctFilter", "tdDateOctFilter", "btDateOctFilter", "miDateOctFilter", null, null, "atDateOctFilter"));

            ControlsManager.AddDescriptor("DateNovFilter", new RibbonControlDescriptor(
                "DateNovFilter", "ttDateNovFilter", "tdDateNovFilter", "btDateNovFilter", "miDateNovFilter", null, null, "atDateNovFilter"));

            ControlsManager.AddDescriptor("DateDecFilter", new RibbonControlDescriptor(
                "DateDecFilter", "ttDateDecFilter", "tdDateDecFilter", "btDateDecFilter", "miDateDecFilter", null, null, "atDateDecFilter"));

            // DateCustomFilter ends the date filters with the same shape.
            ControlsManager.AddDescriptor("DateCustomFilter", new RibbonControlDescriptor(
                "DateCustomFilter", "ttDateCustomFilter", "tdDateCustomFilter", "btDateCustomFilter", "miDateCustomFilter", null, null, "atDateCustomFilter"));

            #endregion


            #region "filter by text"

            // The four text filters from BeginsWithFilter to DoesntContainFilter also set five
            // keys with no pair.
            ControlsManager.AddDescriptor("BeginsWithFilter", new RibbonControlDescriptor(
                "BeginsWithFilter", "ttBeginsWithFilter", "tdBeginsWithFilter", "btBeginsWithFilter", "miBeginsWithFilter", null, null, "atBeginsWithFilter"));

            ControlsManager.AddDescriptor("EndsWithFilter", new RibbonControlDescriptor(
                "EndsWithFilter", "ttEndsWithFilter", "tdEndsWithFilter", "btEndsWithFilter", "miEndsWithFilter", null, null, "atEndsWithFilter"));

            ControlsManager.AddDescriptor("ContainsFilter", new RibbonControlDescriptor(
                "ContainsFilter", "ttContainsFilter", "tdContainsFilter", "btContainsFilter", "miContainsFilter", null, null, "atContainsFilter"));

            ControlsManager.AddDescriptor("DoesntContainFilter", new RibbonControlDescriptor(
                "DoesntContainFilter", "ttDoesntContainFilter", "tdDoesntContainFilter", "btDoesntContainFilter", "miDoesntContainFilter", null, null, "atDoesntContainFilter"));

            #endregion


            #region "table"

            // InsertRowsAbove and InsertRowsBelow take TableInsertRowsAbove and
            // TableInsertRowsBelow as their sixth slots, with self-named _large seventh slots.
            ControlsManager.AddDescriptor("InsertRowsAbove", new RibbonControlDescriptor(
                "InsertRowsAbove", "ttInsertRowsAbove", "tdInsertRowsAbove", "btInsertRowsAbove", "miInsertRowsAbove", "TableInsertRowsAbove", "InsertRowsAbove_large", "atInsertRowsAbove"));

            ControlsManager.AddDescriptor("InsertRowsBelow", new RibbonControlDescriptor(
                "InsertRowsBelow", "ttInsertRowsBelow", "tdInsertRowsBelow", "btInsertRowsBelow", "miInsertRowsBelow", "TableInsertRowsBelow", "InsertRowsBelow_large", "atInsertRowsBelow"));

            // ChangeChartType passes null in the fourth slot while setting the fifth, so it has
            // miChangeChartType but no bt key.
            ControlsManager.AddDescriptor("ChangeChartType", new RibbonControlDescriptor("ChangeChartType", "ttChangeChartType", "tdChangeChartType", null, "miChangeChartType", "ChangeChartType", "ChangeChartType_large", "atChangeChartType"));

            // The label slot holds the menu key "miFormatChartSideBar", not a "bt" key.
            ControlsManager.AddDescriptor("FormatChartSideBar", new RibbonControlDescriptor("FormatChartSideBar", "ttFormatChartSideBar", "tdFormatChartSideBar", "miFormatChartSideBar", "miFormatChartSideBar", "CustomSettings", "FormatChartSideBar_large", "atFormatChartSideBar"));

            // ExpandField and ExpandEntireField both use Expand_Field/Expand_Field_large as their
            // pair, with different tt, td, bt, mi and at keys.
            ControlsManager.AddDescriptor("ExpandField", new RibbonControlDescriptor(
                "ExpandField", "ttExpandField", "tdExpandField", "btExpandField", "miExpandField", "Expand_Field", "Expand_Field_large", "atExpandField"));

            // ExpandCollapse leaves both pair slots null.
            ControlsManager.AddDescriptor("ExpandCollapse", new RibbonControlDescriptor(
                "ExpandCollapse", "ttExpandCollapse", "tdExpandCollapse", "btExpandCollapse", "miExpandCollapse", null, null, "atExpandCollapse"));

            ControlsManager.AddDescriptor("ExpandEntireField", new RibbonControlDescriptor(
                "ExpandEntireField", "ttExpandEntireField", "tdExpandEntireField", "btExpandEntireField", "miExpandEntireField", "Expand_Field", "Expand_Field_large", "atExpandEntireField"));

            // CollapseEntireField uses CollapseField/CollapseField_large as its pair rather than
            // its own name.
            ControlsManager.AddDescriptor("CollapseEntireField", new RibbonControlDescriptor(
                "CollapseEntireField", "ttCollapseEntireField", "tdCollapseEntireField", "btCollapseEntireField", "miCollapseEntireField", "CollapseField", "CollapseField_large", "atCollapseEntireField"));

            // PlusMinusPivotButtons takes Plus_Minus_Buttons and Plus_Minus_Buttons_large as its
            // pair.
            ControlsManager.AddDescriptor("PlusMinusPivotButtons", new RibbonControlDescriptor(
                "PlusMinusPivotButtons", "ttPlusMinusPivotButtons", "tdPlusMinusPivotButtons", "btPlusMinusPivotButtons", "miPlusMinusPivotButtons", "Plus_Minus_Buttons", "Plus_Minus_Buttons_large", "atPlusMinusPivotButtons"));

            // The seventh slot here is SelectTableElement_Large, passed exactly as written.
            ControlsManager.AddDescriptor("SelectTableElement", new RibbonControlDescriptor(
                "SelectTableElement", "ttSelectTableElement", "tdSelectTableElement", "btSelectTableElement", "miSelectTableElement", "SelectTableElement", "SelectTableElement_Large", "atSelectTableElement"));

            // The three table-selection entries after SelectTableElement set the five keys and
            // leave both pair slots null.
            ControlsManager.AddDescriptor("SelectTableColumnData", new RibbonControlDescriptor(
                "SelectTableColumnData", "ttSelectTableColumnData", "tdSelectTableColumnData", "btSelectTableColumnData", "miSelectTableColumnData", null, null, "atSelectTableColumnData"));

            ControlsManager.AddDescriptor("SelectEntireTableColumn", new RibbonControlDescriptor(
                "SelectEntireTableColumn", "ttSelectEntireTableColumn", "tdSelectEntireTableColumn", "btSelectEntireTableColumn", "miSelectEntireTableColumn", null, null, "atSelectEntireTableColumn"));

            ControlsManager.AddDescriptor("SelectTableRow", new RibbonControlDescriptor(
                "SelectTableRow", "ttSelectTableRow", "tdSelectTableRow", "btSelectTableRow", "miSelectTableRow", null, null, "atSelectTableRow"));

            // FilterByColor uses the five-key, no-pair shape.
            ControlsManager.AddDescriptor("FilterByColor", new RibbonControlDescriptor("FilterByColor", "ttFilterByColor", "tdFilterByColor", "btFilterByColor", "miFilterByColor", null, null, "atFilterByColor"));

            // AddComment passes the AddNewComment/AddNewComment_large pair also used by Comment
            // and InsertComment, but its tt, td, bt, mi and at keys are its own.
            ControlsManager.AddDescriptor("AddComment", new RibbonControlDescriptor(
                "AddComment", "ttAddComment", "tdAddComment", "btAddComment", "miAddComment", "AddNewComment", "AddNewComment_large", "atAddComment"));

            // The three FilterByActiveCell entries leave the sixth slot null and set a self-named
            // _large seventh slot.
            ControlsManager.AddDescriptor("FilterByActiveCellValue", new RibbonControlDescriptor("FilterByActiveCellValue", "ttFilterByActiveCellValue", "tdFilterByActiveCellValue", "btFilterByActiveCellValue", "miFilterByActiveCellValue", null, "FilterByActiveCellValue_large", "atFilterByActiveCellValue"));

            ControlsManager.AddDescriptor("FilterByActiveCellColor", new RibbonControlDescriptor("FilterByActiveCellColor", "ttFilterByActiveCellColor", "tdFilterByActiveCellColor", "btFilterByActiveCellColor", "miFilterByActiveCellColor", null, "FilterByActiveCellColor_large", "atFilterByActiveCellColor"));

            ControlsManager.AddDescriptor("FilterByActiveCellFontColor", new RibbonControlDescriptor("FilterByActiveCellFontColor", "ttFilterByActiveCellFontColor", "tdFilterByActiveCellFontColor", "btFilterByActiveCellFontColor", "miFilterByActiveCellFontColor", null, "FilterByActiveCellFontColor_large", "atFilterByActiveCellFontColor"));

            // ShowCommentsSidebar takes MultipleMarkUpSelect as its sixth slot and uses its own
            // name everywhere else.
            ControlsManager.AddDescriptor("ShowCommentsSidebar", new RibbonControlDescriptor("ShowCommentsSidebar", "ttShowCommentsSidebar", "tdShowCommentsSidebar", "btShowCommentsSidebar", "miShowCommentsSidebar", "MultipleMarkUpSelect", "ShowCommentsSidebar_large", "atShowCommentsSidebar"));

            // CurrentCustomScaling passes false as the ninth argument, as the layout-menu entries
            // do.
            ControlsManager.AddDescriptor("CurrentCustomScaling", new RibbonControlDescriptor("CurrentCustomScaling", "ttCurrentCustomScaling", "tdCurrentCustomScaling", "btCurrentCustomScaling", "miCurrentCustomScaling", "CurrentCustomScaling", "CurrentCustomScaling_large", "atCurrentCustomScaling", false));

            // MoveOrCopySheet passes MoveCopySheet in both the sixth and seventh slots, so its
            // pair has no _large name.
            ControlsManager.AddDescriptor("MoveOrCopySheet", new RibbonControlDescriptor("MoveOrCopySheet", "ttMoveOrCopySheet", "tdMoveOrCopySheet", "btMoveOrCopySheet", "miMoveOrCopySheet", "MoveCopySheet", "MoveCopySheet", "atMoveOrCopySheet"));

            ControlsManager.AddDescriptor("ApplyCheckBoxFormat", new RibbonControlDescriptor("ApplyCheckBoxFormat", "ttApplyCheckBoxFormat", "tdApplyCheckBoxFormat", "btApplyCheckBoxFormat", "miApplyCheckBoxFormat", "CheckBoxOption", "CheckBoxOption_large", "atApplyCheckBoxFormat"));
            
            // DataValidations takes its pair and its eighth slot atDataValidation from
            // DataValidation, while its tt, td, bt and mi keys use the plural name.
            ControlsManager.AddDescriptor("DataValidations", new RibbonControlDescriptor("DataValidations", "ttDataValidations", "tdDataValidations", "btDataValidations", "miDataValidations", "DataValidationImage", "DataValidationImage_large", "atDataValidation"));

            // DropDown puts miDropDown in both the fourth and fifth slots. Its sixth slot is
            // DropDownOption and its seventh is DropDown_large.
            ControlsManager.AddDescriptor("DropDown", new RibbonControlDescriptor("DropDown", "ttDropDown", "tdDropDown", "miDropDown", "miDropDown", "DropDownOption", "DropDown_large", "atDropDown"));
            
            #endregion

            // The last step, called once after every explicit AddDescriptor call in this method.
            // Moving it earlier would change the order in which ControlsManager receives
            // descriptors.
            InitAutomaticDescriptors();
        }
        #endregion
    }
}
