/*
 * Keeps one process-wide catalog of routed commands keyed by string id, built lazily and extended
 * whenever a command property is read. Each entry records whether the command is manual or
 * automatic. A manual entry holds a given or unnamed instance registered explicitly, and an
 * automatic entry holds a RoutedCommand named after the id and owned by MSWindow. The first call
 * to any accessor creates the dictionary and order list, registers the built-in list, then runs
 * the two protected delegates if they are set. The instance methods of the base contract work on
 * this shared static state, so every subclass sees the same catalog.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Documents;
using System.Windows.Input;
using MiraLor.ResourceManagement.ControlEnhancers;
using MiraLor.Input;

namespace MiraLor.ResourceManagement
{
    public abstract class OfficeCommandsBase : IApplicationControlsManager
    {
        #region Commands

        /// <summary>
        /// This is a readonly field rather than a property, so it exists from type initialization;
        /// the built-in list registers this same instance as the manual entry "CheckForUpdates".
        /// </summary>
        public static readonly RoutedUICommand CheckForUpdates = new RoutedUICommand();
        /// <summary>
        /// These backing instances are created during static initialization. The built-in list
        /// registers each one as a manual entry under its property name, so the getter and a string
        /// lookup return the same object.
        /// </summary>
        private static RoutedCommand fileMenu = new RoutedCommand();
        public static RoutedCommand FileMenu { get { return fileMenu; } }

        private static RoutedCommand openFileMenuSection = new RoutedCommand();
        public static RoutedCommand OpenFileMenuSection { get { return openFileMenuSection; } }

        private static RoutedCommand accountMenu = new RoutedCommand();
        public static RoutedCommand AccountMenu { get { return accountMenu; } }

        private static RoutedCommand rateUs = new RoutedCommand();
        public static RoutedCommand RateUs { get { return rateUs; } }

        private static RoutedUICommand exportToPDF = new RoutedUICommand();
        /// <summary>
        /// The setter changes only what later reads of this property return. Once the catalog is
        /// built, the "ExportToPDF" entry keeps whichever instance was current at that moment.
        /// </summary>
        public static RoutedUICommand ExportToPDF { get { return exportToPDF; } set { exportToPDF = value; } }

        private static RoutedUICommand protectDocument = new RoutedUICommand();
        public static RoutedUICommand ProtectDocument { get { return protectDocument; } }

        private static RoutedUICommand contactSupport = new RoutedUICommand();
        public static RoutedUICommand ContactSupport { get { return contactSupport; } }

        private static RoutedCommand closeDocument = new RoutedCommand();
        public static RoutedCommand CloseDocument { get { return EnsureCommand(); } }


        /// <summary>
        /// CallerMemberName makes the property name the id. Because EnsureCommands runs first and
        /// the built-in list already registers "ShareEmailDocument" as manual, this getter returns
        /// that entry.
        /// </summary>
        public static RoutedCommand ShareEmailDocument { get { return EnsureManualCommand(); } }

        public static RoutedCommand ShareZipAndEmailDocument { get { return EnsureManualCommand(); } }

        public static RoutedCommand ShareEmailDocumentAsPDF { get { return EnsureManualCommand(); } }

        public static RoutedCommand ActivateWithKey { get { return EnsureCommand(); } }

        /// <summary>
        /// "Repeat" and "RedoRepeat" are also registered by string in the built-in list, which runs
        /// inside EnsureCommands before this getter's ContainsKey check. These getters therefore
        /// return the manual unnamed commands, not named automatic ones.
        /// </summary>
        public static RoutedCommand Repeat { get { return EnsureCommand(); } }
        public static RoutedCommand RedoRepeat { get { return EnsureCommand(); } }

        /// <summary>
        /// "ShowComments" is not in the built-in list, so its first read adds an automatic, named
        /// entry at the end of the order.
        /// </summary>
        public static RoutedCommand ShowComments { get { return EnsureCommand(); } }

        // Common
        public static RoutedCommand FontIncreaseCommon { get { return EnsureCommand(); } }
        public static RoutedCommand FontDecreaseCommon { get { return EnsureCommand(); } }

        public static RoutedCommand ParagraphDecreaseIndentCommon { get { return EnsureCommand(); } }
        public static RoutedCommand ParagraphIncreaseIndentCommon { get { return EnsureCommand(); } }

        public static RoutedCommand ToggleSubscriptCommon { get { return EnsureCommand(); } }
        public static RoutedCommand ToggleSuperscriptCommon { get { return EnsureCommand(); } }

        public static RoutedCommand ToggleStrikethroughCommon { get { return EnsureCommand(); } }
        public static RoutedCommand ClearFormattingCommon { get { return EnsureCommand(); } }

        public static RoutedCommand AlignCommon { get { return EnsureCommand(); } }

        public static RoutedCommand ParagraphDirectionLTRCommon { get { return EnsureCommand(); } }
        public static RoutedCommand ParagraphDirectionRTLCommon { get { return EnsureCommand(); } }

        //picture crop
        public static RoutedCommand Crop { get { return EnsureCommand(); } }
        public static RoutedCommand CropStart { get { return EnsureCommand(); } }
        public static RoutedCommand CropToFill { get { return EnsureCommand(); } }
        public static RoutedCommand CropToFit { get { return EnsureCommand(); } }
        public static RoutedCommand CropToShape { get { return EnsureCommand(); } }
        public static RoutedCommand CropAspectRatio { get { return EnsureCommand(); } }

        //ppt arrange
        public static RoutedCommand BringForward { get { return EnsureCommand(); } }
        public static RoutedCommand BringToFront { get { return EnsureCommand(); } }
        public static RoutedCommand SendBackward { get { return EnsureCommand(); } }
        public static RoutedCommand SendToBack { get { return EnsureCommand(); } }

        //ppt align
        public static RoutedCommand ShapeAlignLeft { get { return EnsureCommand(); } }
        public static RoutedCommand ShapeAlignCenter { get { return EnsureCommand(); } }
        public static RoutedCommand ShapeAlignRight { get { return EnsureCommand(); } }
        public static RoutedCommand ShapeAlignTop { get { return EnsureCommand(); } }
        public static RoutedCommand ShapeAlignMiddle { get { return EnsureCommand(); } }
        public static RoutedCommand ShapeAlignBottom { get { return EnsureCommand(); } }
        public static RoutedCommand ShapeDistributeHorizontal { get { return EnsureCommand(); } }
        public static RoutedCommand ShapeDistributeVertical { get { return EnsureCommand(); } }
        public static RoutedCommand ShapeAlignToSlide { get { return EnsureCommand(); } }
        public static RoutedCommand ShapeAlignSelectedObjects { get { return EnsureCommand(); } }

        //ppt group
        public static RoutedCommand Group { get { return EnsureCommand(); } }
        public static RoutedCommand Ungroup { get { return EnsureCommand(); } }
        public static RoutedCommand DuplicateShape { get { return EnsureCommand(); } }

        /// <summary>
        /// The built-in list registers "SelectAll" with ApplicationCommands.SelectAll, so this
        /// getter returns that WPF command rather than a new one.
        /// </summary>
        public static RoutedCommand SelectAll { get { return EnsureCommand(); } }

        public static RoutedCommand SaveAsPictureCommon { get { return EnsureCommand(); } }
        public static RoutedCommand SaveOriginalPictureCommon { get { return EnsureCommand(); } }

        public static RoutedCommand SetNumberingValueCommon { get { return EnsureCommand(); } }
        public static RoutedCommand SetBulletValueCommon { get { return EnsureCommand(); } }

        public static RoutedCommand LineSpacingCommon { get { return EnsureCommand(); } }

        public static RoutedCommand ChangePictureFile { get { return EnsureCommand(); } }
        public static RoutedCommand ChangePictureOnline { get { return EnsureCommand(); } }

        public static RoutedCommand HomeScreen { get { return EnsureManualCommand(); } }

        public static RoutedCommand Translate { get { return EnsureManualCommand(); } }
        public static RoutedCommand ReloadTranslate { get { return EnsureManualCommand(); } }
        public static RoutedCommand CloseTranslate { get { return EnsureManualCommand(); } }
        public static RoutedCommand DownloadTranslate { get { return EnsureManualCommand(); } }
        public static RoutedCommand SelectTranslateLanguages { get { return EnsureManualCommand(); } }

        public static RoutedCommand AIAssistant { get { return EnsureManualCommand(); } }

        /// <summary>
        /// These two ids are not in the built-in list. Each is appended to the order only when its
        /// getter is first read, after all built-in and delegate entries.
        /// </summary>
        public static RoutedCommand AddDocumentRestrictionFillForms { get { return EnsureManualCommand(); } }
        public static RoutedCommand RemoveDocumentRestrictionFillForms { get { return EnsureManualCommand(); } }

        //TelreZo Sync
        public static RoutedCommand SyncToTelreZo { get { return EnsureCommand(); } }

        #endregion

        /// <summary>
        /// These optional hooks run once, in this order, right after the built-in list during the
        /// first EnsureCommands. Setting them after the catalog exists has no effect, because
        /// initialization never repeats.
        /// </summary>
        protected static OfficeCallBack EnsureManualCommandsDelegate { get; set; }
        protected static OfficeCallBack EnsureAutomaticCommandsDelegate { get; set; }

        #region IApplicationControlsManager

        /// <summary>
        /// Returns null for any id the catalog does not hold; this lookup never adds entries.
        /// </summary>
        public override RoutedCommand StringToCommand(string str)
        {
            EnsureCommands();
            if (cmds.ContainsKey(str))
            {
                return cmds[str].Command;
            }
            return null;
        }

        /// <summary>
        /// Returns true for unknown ids and for automatic entries, and false only for manual ones.
        /// For example, "Cut" is manual and gives false, while an id that was never registered
        /// gives true.
        /// </summary>
        public override bool ShouldSerializeCommand(string str)
        {
            EnsureCommands();
            return !cmds.ContainsKey(str) || !cmds[str].ManualCommand;
        }

        /// <summary>
        /// Returns the catalog's own list, not a copy, in registration order. The built-in list
        /// comes first, then ids added by the two delegates, then ids first reached later through
        /// getters.
        /// </summary>
        public override List<string> GetCommandsOrder()
        {
            EnsureCommands();
            return cmdOrder;
        }

        #endregion

        /// <summary>
        /// Adds an automatic entry only when the id is absent; an id keeps whatever holder its
        /// first registration gave it, manual or automatic. Calling EnsureCommands first keeps the
        /// built-in list ahead of any getter-added entry in the order.
        /// </summary>
        protected static RoutedCommand EnsureCommand([CallerMemberName] string id = null)
        {
            EnsureCommands();
            if (!cmds.ContainsKey(id))
            {
                cmds.Add(id, new CommandHolder(false, new RoutedCommand(id, typeof(MSWindow))));
                cmdOrder.Add(id);
            }

            return cmds[id].Command;
        }

        /// <summary>
        /// Unlike the other helpers, this one skips EnsureCommands and rejects repeats. It needs
        /// cmds to exist already, and it throws an Exception carrying the id when the id is taken.
        /// </summary>
        protected static void EnsureCommandId(string id)
        {
            if (cmds.ContainsKey(id))
            {
                throw new System.Exception(id);
            }
            cmds.Add(id, new CommandHolder(false, new RoutedCommand(id, typeof(MSWindow))));
            cmdOrder.Add(id);
        }

        /// <summary>
        /// Stores the caller's instance as a manual entry. A later call with the same id keeps and
        /// returns the first instance and ignores the new one.
        /// </summary>
        protected static RoutedCommand EnsureManualCommand(string id, RoutedCommand cmd)
        {
            EnsureCommands();
            if (!cmds.ContainsKey(id))
            {
                cmds[id] = new CommandHolder(true, cmd);
                cmdOrder.Add(id);
            }

            return cmds[id].Command;
        }

        /// <summary>
        /// Without an argument, the calling property's name is the id, and the new entry holds a
        /// RoutedCommand with no name or owner type.
        /// </summary>
        protected static RoutedCommand EnsureManualCommand([CallerMemberName] string id = null)
        {
            EnsureCommands();
            if (!cmds.ContainsKey(id))
            {
                cmds[id] = new CommandHolder(true, new RoutedCommand());
                cmdOrder.Add(id);
            }

            return cmds[id].Command;
        }

        /// <summary>
        /// cmds is assigned before any registration runs. The nested EnsureManualCommand calls then
        /// see a non-null dictionary and return at once instead of recursing back here.
        /// </summary>
        private static void EnsureCommands()
        {
            if (cmds == null)
            {
                cmds = new Dictionary<string, CommandHolder>();
                cmdOrder = new List<string>();
                // Order matters: built-in list, then the manual delegate, then the automatic
                // delegate. An id claimed by an earlier step is not changed by a later one.
                EnsureApplicationComands();
                EnsureManualCommandsDelegate?.Invoke();
                EnsureAutomaticCommandsDelegate?.Invoke();
            }
        }

        /// <summary>
        /// Registers the fixed manual entries. Ids with a property of the same name share that
        /// property's instance, and ids without one, such as "ShowGrid" or "GetShareableLink", are
        /// reachable only through StringToCommand.
        /// </summary>
        private static void EnsureApplicationComands()
        {
            // cut, paste, copy
            EnsureManualCommand("Cut", ApplicationCommands.Cut);
            EnsureManualCommand("Copy", ApplicationCommands.Copy);
            EnsureManualCommand("Paste", ApplicationCommands.Paste);

            // Catalog ids need not match WPF names: "FindReplace" maps to
            // ApplicationCommands.Find, and "AlignHCenter" below maps to
            // EditingCommands.AlignCenter.
            EnsureManualCommand("FindReplace", ApplicationCommands.Find);

            // Bold, Italic and Underline
            EnsureManualCommand("BoldButton", EditingCommands.ToggleBold);
            EnsureManualCommand("ItalicButton", EditingCommands.ToggleItalic);
            EnsureManualCommand("UnderlineButton", EditingCommands.ToggleUnderline);

            // alignment
            EnsureManualCommand("AlignLeft", EditingCommands.AlignLeft);
            EnsureManualCommand("AlignHCenter", EditingCommands.AlignCenter);
            EnsureManualCommand("AlignRight", EditingCommands.AlignRight);
            EnsureManualCommand("AlignJustify", EditingCommands.AlignJustify);

            // new, undo, redo, save
            EnsureManualCommand("New", ApplicationCommands.New);
            EnsureManualCommand("Undo", ApplicationCommands.Undo);
            EnsureManualCommand("Redo", ApplicationCommands.Redo);
            EnsureManualCommand("Save", ApplicationCommands.Save);

            EnsureManualCommand("FileMenu", FileMenu);
            EnsureManualCommand("OpenFileMenuSection", OpenFileMenuSection);
            EnsureManualCommand("AccountMenu", AccountMenu);
            EnsureManualCommand("RateUs", RateUs);

            EnsureManualCommand("ExportToPDF", ExportToPDF);
            EnsureManualCommand("CheckForUpdates", CheckForUpdates);
            EnsureManualCommand("ShowGrid", new RoutedCommand());
            EnsureManualCommand("ProtectDocument", ProtectDocument);
            EnsureManualCommand("ContactSupport", ContactSupport);
            EnsureManualCommand("CloseDocument", CloseDocument);
            EnsureManualCommand("ActivateWithKey", ActivateWithKey);
            // Calls without a command give each id a fresh unnamed RoutedCommand; getters of the
            // same name later find these entries and return them.
            EnsureManualCommand("OpenPrintFileMenu");


            //Developer menu commands
            EnsureManualCommand("TestCppCrash");
            EnsureManualCommand("TestCsharpCrash");
            
            //Share
            EnsureManualCommand("ShareEmailDocument");
            EnsureManualCommand("ShareZipAndEmailDocument");
            EnsureManualCommand("ShareEmailDocumentAsPDF");
            EnsureManualCommand("GetShareableLink");

            // repeat
            EnsureManualCommand("Repeat");
            EnsureManualCommand("RedoRepeat");

            //Common
            EnsureManualCommand("FontIncreaseCommon");
            EnsureManualCommand("FontDecreaseCommon");

            EnsureManualCommand("ParagraphDecreaseIndentCommon");
            EnsureManualCommand("ParagraphIncreaseIndentCommon");

            EnsureManualCommand("ToggleSubscriptCommon");
            EnsureManualCommand("ToggleSuperscriptCommon");

            EnsureManualCommand("ToggleStrikethroughCommon");
            EnsureManualCommand("ClearFormattingCommon");

            EnsureManualCommand("AlignCommon");

            EnsureManualCommand("ParagraphDirectionLTRCommon");
            EnsureManualCommand("ParagraphDirectionRTLCommon");

            // These IME entries reuse the command instances exposed by IMECursor.
            EnsureManualCommand("RunImeCursorTests", IMECursor.RunTestsCommand);
            EnsureManualCommand("ChangeInputToHiragana", IMECursor.ChangeInputToHiraganaCommand);
            EnsureManualCommand("ChangeInputToHan", IMECursor.ChangeInputToHanCommand);
            EnsureManualCommand("ChangeInputToChinese", IMECursor.ChangeInputToChineseCommand);
            EnsureManualCommand("ChangeInputToPolish", IMECursor.ChangeInputToPolishCommand);

            //Picture Crop
            EnsureManualCommand("Crop");

            EnsureManualCommand("CropStart");
            EnsureManualCommand("CropToFill");
            EnsureManualCommand("CropToFit");
            EnsureManualCommand("CropToShape");
            EnsureManualCommand("CropAspectRatio");

            //PPT Arrange
            EnsureManualCommand("BringForward");
            EnsureManualCommand("BringToFront");
            EnsureManualCommand("SendBackward");
            EnsureManualCommand("SendToBack");

            //PPT Align
            EnsureManualCommand("ShapeAlignLeft");
            EnsureManualCommand("ShapeAlignCenter");
            EnsureManualCommand("ShapeAlignRight");
            EnsureManualCommand("ShapeAlignTop");
            EnsureManualCommand("ShapeAlignMiddle");
            EnsureManualCommand("ShapeAlignBottom");
            EnsureManualCommand("ShapeDistributeHorizontal");
            EnsureManualCommand("ShapeDistributeVertical");
            EnsureManualCommand("ShapeAlignToSlide");
            EnsureManualCommand("ShapeAlignSelectedObjects");

            //PPT Group
            EnsureManualCommand("Group");
            EnsureManualCommand("Ungroup");

            //PPT Duplicate shape
            EnsureManualCommand("DuplicateShape");

            EnsureManualCommand("SelectAll", ApplicationCommands.SelectAll);

            EnsureManualCommand("SaveAsPictureCommon");
            EnsureManualCommand("SaveOriginalPictureCommon");

            EnsureManualCommand("SetNumberingValueCommon");
            EnsureManualCommand("LineSpacingCommon");
            EnsureManualCommand("SetBulletValueCommon");

            EnsureManualCommand("ChangePictureFile");
            EnsureManualCommand("ChangePictureOnline");

            //TelreZo Sync
            EnsureManualCommand("SyncToTelreZo");

            //Home Screen
            EnsureManualCommand("HomeScreen");

            // Translate
            EnsureManualCommand("Translate");
            EnsureManualCommand("ReloadTranslate");
            EnsureManualCommand("CloseTranslate");
            EnsureManualCommand("DownloadTranslate");
            EnsureManualCommand("SelectTranslateLanguages");

            // AI Assistant
            EnsureManualCommand("AIAssistant");
        }

        /// <summary>
        /// Catalog entry pairing a command with its manual flag. ShouldSerializeCommand reads the
        /// flag and StringToCommand reads the command; as a struct, it is copied out of the
        /// dictionary on each read.
        /// </summary>
        protected struct CommandHolder
        {
            public bool ManualCommand;
            public RoutedCommand Command;

            public CommandHolder(bool manualCommand, RoutedCommand cmd)
            {
                ManualCommand = manualCommand;
                Command = cmd;
            }
        }


        /// <summary>
        /// Shared by every subclass; both stay null until the first EnsureCommands call, the only
        /// place they are created.
        /// </summary>
        private static Dictionary<string, CommandHolder> cmds = null;
        private static List<string> cmdOrder = null;

    }
}
