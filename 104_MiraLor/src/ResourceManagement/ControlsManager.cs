/*
 * Keeps one static registry of ribbon control descriptors keyed by control id, along with weak
 * references to the live controls that use them. Initialize must run first. It stores the
 * application's IApplicationControlsManager, creates the descriptor collections, lets that manager
 * register its own descriptors and then adds a fixed set of shared ones. GetDescriptor returns the
 * registered entry, or it builds an entry from the id with prefixed resource keys and caches it.
 * When keyboard bindings change, UpdateInputBindings hands each InputBinding to descriptors,
 * matched by an attached id or by the command the application manager maps a descriptor name to,
 * and then asks every live registered control to refresh.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls.Ribbon;
using CommonServiceLocator;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Wpf.ResourceResolution;

namespace MiraLor.ResourceManagement
{
    /// <summary>
    /// Every field and member is static, so one registry is shared by all callers in the AppDomain.
    /// No member takes a lock around the shared dictionary, set or list.
    /// </summary>
    public class ControlsManager
    {
        /// <summary>
        /// Supplies the manual flag when AddDescriptor is called without one. Ids added while it is
        /// true also go into manualControlDescriptors. SetDescriptorsManualByDefault changes it,
        /// and GetDescriptor's fallback ignores it because it passes false explicitly.
        /// </summary>
        private static bool manual_by_default = true;

        // mapping between control name and descriptor
        private static Dictionary<String, RibbonControlDescriptor> controlDescriptors = null;
        /// <summary>
        /// Holds the ids of descriptors added with the manual flag set, either explicitly or
        /// through manual_by_default. Like controlDescriptors it stays null until Initialize, and
        /// each later Initialize replaces it with an empty set.
        /// </summary>
        private static HashSet<string> manualControlDescriptors = null;

        // controls already created
        private static List<WeakReference> controls = new List<WeakReference>();

        // reference for applications controls manager
        private static IApplicationControlsManager applicaitonControlsManager = null;

        // a bool variable for removal all commands
        private static bool needToGenerateCommandDescriptors = false;

        // a bool variable for development purpose
        private static bool autoGenerateCode = true;

        // DEV purpose
        public static String LogFile
        {
            // No field backs this property. The getter returns String.Empty every time, and the
            // setter below discards whatever is assigned.
            get
            {
                return String.Empty;
            }
            set { }
        }


        // some constants for code generation
        private static string emsureCommandTemplate =
            "EnsureCommandId(\"{0}\");" + Environment.NewLine;

        /// <summary>
        /// Each template has one placeholder that is reused in every slot. For example,
        /// String.Format(commandTemplate, "Save") yields public static RoutedCommand Save =&gt;
        /// EnsureCommand("Save"); followed by Environment.NewLine.
        /// </summary>
        private static string commandTemplate =
            "public static RoutedCommand {0} => EnsureCommand(\"{0}\");" + Environment.NewLine;

        /// <summary>
        /// Expands one id into an AddDescriptor call that follows the same prefix scheme as
        /// GetDescriptor's fallback but passes no ninth argument. For Zoom, the slots become Zoom,
        /// ttZoom, tdZoom, btZoom, miZoom, Zoom, Zoom_large and atZoom.
        /// </summary>
        private static string controlDescriptorTemplate =
            "ControlsManager.AddDescriptor(\"{0}\", new RibbonControlDescriptor(\"{0}\", \"tt{0}\", \"td{0}\", \"bt{0}\", \"mi{0}\", \"{0}\", \"{0}_large\", \"at{0}\"));" + Environment.NewLine;


        // method used to initialize controls manager
        // should be called once
        public static void Initialize(IApplicationControlsManager controlsManager, string assemblyName = "")
        {
            // for design-time Visual Studio we need to call this statement in order to use assembly path in design-time
            if (!String.IsNullOrEmpty(assemblyName))
            {
                // Only a non-empty name overwrites DpiAwareImageTools.DesignTimeURI, so calling
                // Initialize without the argument keeps any value set earlier.
                DpiAwareImageTools.DesignTimeURI = assemblyName;
            }

            // StringToCommand, and through it UpdateInputBindings, forward to this reference. A
            // null argument makes the InitializeCommandDescriptors call below throw
            // NullReferenceException.
            applicaitonControlsManager = controlsManager;
            // autoGenerateCode stays false for the whole setup. It is turned back on at the end,
            // and only outside design time.
            autoGenerateCode = false;

            // New collections are created on every call, so a repeated Initialize drops all
            // descriptors and manual ids registered before it. The controls list is not reset and
            // keeps its weak references.
            controlDescriptors = new Dictionary<string, RibbonControlDescriptor>();
            // Both collections exist before the application manager's InitializeCommandDescriptors
            // runs below. AddDescriptor keeps the first entry for an id, so a descriptor
            // registered during that call under an id the common set also uses wins over the
            // common one.
            manualControlDescriptors = new HashSet<string>();

            // initlialize application controls manager
            applicaitonControlsManager.InitializeCommandDescriptors();

            // add common controls
            AddCommonControlDescriptors();


            // generate commands descriptors
            if (needToGenerateCommandDescriptors)
            {
                // GenerateCommandDescriptors only clears the flag, so this branch runs once for
                // each time the flag has been set to true.
                GenerateCommandDescriptors();
            }

            // Under design-time hosting, autoGenerateCode stays false after setup; at run time it
            // ends true. If AddCommonControlDescriptors throws, for instance because no service
            // locator is configured, control never reaches this check: autoGenerateCode stays
            // false and the descriptor set is only partly filled.
            if (!MiraLor.Utils.ApplicationUtils.IsDesignTime())
            {
                autoGenerateCode = true;
            }
        }



        /// <summary>
        /// Returns the previous default so a caller can switch it around a batch of registrations
        /// and restore it: bool old = SetDescriptorsManualByDefault(false); register;
        /// SetDescriptorsManualByDefault(old). It affects only the two-argument AddDescriptor.
        /// Calls that pass manual explicitly and GetDescriptor's fallback are unchanged.
        /// </summary>
        public static bool SetDescriptorsManualByDefault(bool manual)
        {
            bool old_value = manual_by_default;
            manual_by_default = manual;
            return old_value;
        }


        // method used to get a ribbon control descriptor by using the control id
        public static RibbonControlDescriptor GetDescriptor(String controlID)
        {
            // The null check covers calls made before Initialize. The fallback branch still goes
            // through AddDescriptor, which reads controlDescriptors without a check, so a lookup
            // of any id needs Initialize to have run.
            if (controlDescriptors != null && controlDescriptors.ContainsKey(controlID))
                return controlDescriptors[controlID];
            else
            {
                // An unknown id gets a descriptor built from the id itself and cached, so
                // GetDescriptor never returns null and repeated lookups return the same object.
                // For id Foo the slots are Foo, ttFoo, tdFoo, btFoo, miFoo, Foo, Foo_large and
                // atFoo, and the ninth argument is true. The entry is registered with manual
                // false, whatever manual_by_default holds.
                AddDescriptor(controlID, new RibbonControlDescriptor(
                    controlID,
                    "tt" + controlID,
                    "td" + controlID,
                    "bt" + controlID,
                    "mi" + controlID,
                    controlID,
                    controlID + "_large",
                    "at" + controlID,
                    true), false);

                // Reads the entry back from the dictionary. It is the object just created, because
                // the id was absent, so AddDescriptor's keep-first rule did not skip it.
                return controlDescriptors[controlID];
            }
        }


        /// <summary>
        /// Only a weak reference is stored, so registration does not keep a control alive; a
        /// collected control becomes a dead entry. Nothing checks for duplicates: registering the
        /// same object twice creates two entries, and ForEach then acts on it twice.
        /// </summary>
        public static void RegisterControl(DependencyObject d)
        {
            // A null argument is ignored without any error.
            if (d != null)
                controls.Add(new WeakReference(d));
        }

        /// <summary>
        /// Removes the first live entry whose target is d and prunes any dead entries found before
        /// it. Entries after the match are not visited, so later dead references and a second
        /// registration of d stay in the list.
        /// </summary>
        public static void UnregisterControl(DependencyObject d)
        {
            // Indices are collected first and removed afterwards, because removing inside the
            // forward loop would shift later entries and skip one.
            List<int> toremove = new List<int>();
            for (int i = 0; i < controls.Count; i++)
            {
                // A dead entry is scheduled for removal whatever d is. A live reference never has
                // a null Target, so passing null matches nothing, the loop runs to the end, and
                // the call prunes every dead entry.
                if (controls[i].IsAlive)
                {
                    // This is a reference comparison of object values, so only the very object
                    // that was registered matches.
                    if (controls[i].Target == d)
                    {
                        toremove.Add(i);
                        // Stops at the first match. The scheduled indices are in ascending order
                        // at this point.
                        break;
                    }
                }
                else
                    toremove.Add(i);
            }

            // Removing from the highest index down keeps the smaller indices valid. For example,
            // with entries [dead, A, dead, B] and d = A, the loop schedules 0 and 1 and stops;
            // removing 1 and then 0 leaves [dead, B].
            for (int i = toremove.Count - 1; i >= 0; i--)
                controls.RemoveAt(toremove[i]);
        }

        #region command helper functions
        /// <summary>
        /// Resolution is handed entirely to the application manager stored by Initialize. Before
        /// Initialize that field is null and this call throws. What comes back for an id the
        /// manager does not know depends on that manager; UpdateDescriptorsInputBindings accepts a
        /// null result.
        /// </summary>
        public static ICommand StringToCommand(string controlID)
        {
            return applicaitonControlsManager.StringToCommand(controlID);
        }
        #endregion


        public static void ForEach(Action<DependencyObject> action)
        {
            // A predicate that returns true for everything turns this into the filtered overload
            // applied to every live registered control.
            ForEach(delegate (DependencyObject arg) { return true; }, action);
        }

        /// <summary>
        /// Walks the list in registration order. It uses foreach over a List, so neither the
        /// predicate nor the action may register or unregister a control: changing the list during
        /// enumeration makes the enumerator throw InvalidOperationException.
        /// </summary>
        public static void ForEach(Predicate<DependencyObject> predicate, Action<DependencyObject> action)
        {
            foreach (WeakReference wr in controls)
            {
                // Dead entries are skipped but not removed; only UnregisterControl removes them
                // from the list.
                if (!wr.IsAlive)
                    continue;

                if (predicate(wr.Target as DependencyObject))
                    action(wr.Target as DependencyObject);
            }
        }


        /// <summary>
        /// Reads manual_by_default at the moment of the call, so later changes to the default do
        /// not affect entries already added.
        /// </summary>
        public static void AddDescriptor(String id, RibbonControlDescriptor descriptor)
        {
            AddDescriptor(id, descriptor, manual_by_default);
        }

        /// <summary>
        /// Keeps the first descriptor registered for an id. A repeated id returns without replacing
        /// the descriptor and without adding the id to the manual set, even when manual is true
        /// this time. The id is only the dictionary key; the descriptor's own Name may differ, as
        /// with the Black title-bar variants.
        /// </summary>
        public static void AddDescriptor(String id, RibbonControlDescriptor descriptor, bool manual)
        {
            // controlDescriptors is null until Initialize, so reaching this line earlier throws
            // NullReferenceException.
            if (controlDescriptors.ContainsKey(id))
                return;

            // Only new ids get this far. Both collections are reset together in Initialize, so
            // every id in manualControlDescriptors is also a key of controlDescriptors.
            if (manual)
                manualControlDescriptors.Add(id);

            controlDescriptors.Add(id, descriptor);
        }


        /// <summary>
        /// Works in a fixed order. Descriptors first receive their InputBinding objects from
        /// bindings. Then every live registered control is passed to
        /// RibbonControl.UpdateControlOnInputGestureChanged, so anything that refresh reads from a
        /// descriptor already holds the new bindings.
        /// </summary>
        public static void UpdateInputBindings(InputBindingCollection bindings)
        {
            UpdateDescriptorsInputBindings(bindings);
            ForEach(UpdateControlsInputBindings);
        }


        // method used to generate commands descriptors
        private static void GenerateCommandDescriptors()
        {
            // Clearing the flag is this method's entire effect.
            needToGenerateCommandDescriptors = false;
        }

        /// <summary>
        /// Rebuilds descriptors' InputBindings in three passes: sort the bindings, reassign the
        /// command-based ones, then attach the id-tagged ones. Example: B1 is tagged with Id Save,
        /// and B2 and B3 are untagged with the same command X. If StringToCommand("Copy") returns X
        /// for a command-firing Copy descriptor, Copy ends with [B2], B3 is dropped, and a
        /// registered Save descriptor gains B1.
        /// </summary>
        private static void UpdateDescriptorsInputBindings(InputBindingCollection bindings)
        {
            // Collects bindings tagged with an id. Each one goes to the descriptor with that id,
            // whatever command it carries.
            InputBindingCollection iditems = new InputBindingCollection();
            // Keeps the first binding seen for each command object. A later binding with the same
            // command fails the ContainsKey check, so a command contributes at most one binding in
            // the second pass.
            Dictionary<ICommand, InputBinding> byCommand = new Dictionary<ICommand, InputBinding>();

            foreach (InputBinding binding in bindings)
            {
                // RibbonControl.IdProperty is read as a dependency property value set on the
                // binding itself. An unset value, or one whose ToString is empty, counts as
                // untagged.
                object id = binding.GetValue(RibbonControl.IdProperty);
                if (id != null && !String.IsNullOrEmpty(id.ToString()))
                {
                    iditems.Add(binding);
                }
                else
                {
                    // An untagged binding without a command cannot be matched to any descriptor,
                    // so it is left out entirely.
                    if (binding.Command != null)
                    {
                        if (!byCommand.ContainsKey(binding.Command))
                            byCommand.Add(binding.Command, binding);
                    }
                }
            }

            // Only descriptors whose FiresCommand is true are reset here. The others keep the
            // bindings they already had, and the last pass may add more to them.
            foreach (RibbonControlDescriptor descriptor in controlDescriptors.Values)
            {
                if (descriptor.FiresCommand)
                {
                    // Clearing first means a repeated call with the same collection leaves these
                    // descriptors with the same single binding instead of piling up copies.
                    descriptor.InputBindings.Clear();
                    // The command is looked up by descriptor Name, not by dictionary key. Keyed
                    // variants such as MinimizeBlack, whose Name is Minimize, therefore resolve to
                    // the same command and receive the same binding.
                    ICommand command = StringToCommand(descriptor.Name);
                    InputBinding item;

                    // A null command, or a command with no untagged binding, leaves the descriptor
                    // with an empty list after the Clear above.
                    if (command != null && byCommand.TryGetValue(command, out item))
                        descriptor.InputBindings.Add(item);
                }
            }

            // Tagged bindings are applied after the reset, so a FiresCommand descriptor can end up
            // with both its command binding and its tagged ones.
            foreach (InputBinding item in iditems)
            {
                object id = item.GetValue(RibbonControl.IdProperty);

                RibbonControlDescriptor descriptor;
                // Uses TryGetValue rather than GetDescriptor, so an id with no registered
                // descriptor is ignored instead of creating a new entry. id cannot be null here,
                // because only bindings with a non-empty id entered iditems.
                if (controlDescriptors.TryGetValue(id.ToString(), out descriptor))
                {
                    // The Contains check keeps repeated calls from adding the same tagged binding
                    // again to descriptors the previous pass did not clear.
                    if (!descriptor.InputBindings.Contains(item))
                        descriptor.InputBindings.Add(item);
                }
            }

        }

        /// <summary>
        /// Has the Action&lt;DependencyObject&gt; shape that ForEach expects, so
        /// UpdateInputBindings can pass it directly for each live control.
        /// </summary>
        private static void UpdateControlsInputBindings(DependencyObject obj)
        {
            RibbonControl.UpdateControlOnInputGestureChanged(obj);
        }


        // this should only be called one time
        private static void OneTimeMessage()
        {
        }


        // Method used to init common ribbons
        private static void AddCommonControlDescriptors()
        {
            // the new created command
            AddDescriptor("New", new RibbonControlDescriptor("New", "ttNew", null, "btNew", "miNew", "New", "New_large", "atNew"));
            // Resolved through ServiceLocator.Current, so Initialize needs a configured locator
            // that can supply IAppResourcesProvider. If resolution fails, only New and whatever
            // the application registered are present when the exception leaves Initialize. The
            // returned text, not a td key, fills the third string slot of CheckForUpdates below.
            var checkForUpdateToolTipExplanation = ServiceLocator.Current.GetInstance<IAppResourcesProvider>().GetString("tdCheckForUpdates");

            // save
            AddDescriptor("Save", new RibbonControlDescriptor("Save", "ttSave", null, "btSave", "miSave", "Save", "Save_large", "atSave"));

            // undo
            AddDescriptor("Undo", new RibbonControlDescriptor("Undo", "ttUndo", null, "btUndo", "miUndo", "Undo", "Undo_large", "atUndo"));

            // redo
            AddDescriptor("Redo", new RibbonControlDescriptor("Redo", "ttRedo", null, "btRedo", "miRedo", "Redo", "Redo_large", "atRedo"));

            // share
            AddDescriptor("Share", new RibbonControlDescriptor("Share", "ttShare", "tdShare", "btShare", "miShare", "Share", "Share_large", "atShare", false));

            // minimize
            AddDescriptor("Minimize", new RibbonControlDescriptor("Minimize", "ttMinimize", null, "btMinimize", "miMinimize", "Minimize", "Minimize_large", "atMinimize", false));

            // maximize
            AddDescriptor("Maximize", new RibbonControlDescriptor("Maximize", "ttMaximize", null, "btMaximize", "miMaximize", "Maximize", "Maximize_large", "atMaximize", false));

            // reverse maximize
            AddDescriptor("ReverseMaximize", new RibbonControlDescriptor("ReverseMaximize", "ttReverseMaximize", null, "btReverseMaximize", "miReverseMaximize", "ReverseMaximize", "ReverseMaximize_large", "atReverseMaximize", false));

            // close
            AddDescriptor("Close", new RibbonControlDescriptor("Close", "ttClose", null, "btClose", "miClose", "Close", "Close_large", "atClose", false));

            // define common titlebar buttons - for light background(black icons)
            AddDescriptor("MinimizeBlack", new RibbonControlDescriptor("Minimize", "ttMinimize", null, "btMinimize", "miMinimize", "MinimizeBlack", "MinimizeBlack_large", "atMinimize", false));

            // The Black variants have their own keys but carry the Name and text keys of the plain
            // entries; only the two image names differ. UpdateDescriptorsInputBindings resolves
            // commands by Name, so MaximizeBlack and Maximize get the same command binding.
            AddDescriptor("MaximizeBlack", new RibbonControlDescriptor("Maximize", "ttMaximize", null, "btMaximize", "miMaximize", "MaximizeBlack", "MaximizeBlack_large", "atMaximize", false));

            // Same pattern: the key is ReverseMaximizeBlack, the Name is ReverseMaximize, and the
            // images are ReverseMaximizeBlack and ReverseMaximizeBlack_large.
            AddDescriptor("ReverseMaximizeBlack", new RibbonControlDescriptor("ReverseMaximize", "ttReverseMaximize", null, "btReverseMaximize", "miReverseMaximize", "ReverseMaximizeBlack", "ReverseMaximizeBlack_large", "atReverseMaximize", false));

            // Close and CloseBlack both resolve Close through StringToCommand, so a gesture bound
            // to that command appears on both descriptors.
            AddDescriptor("CloseBlack", new RibbonControlDescriptor("Close", "ttClose", null, "btClose", "miClose", "CloseBlack", "CloseBlack_large", "atClose", false));

            // full screen
            AddDescriptor("FullScreen", new RibbonControlDescriptor("FullScreen", "ttFullScreen", null, "btFullScreen", "miFullScreen", "FullScreen", "FullScreen_large", "atFullScreen", false));

            // reverse full screen
            AddDescriptor("ReverseFullScreen", new RibbonControlDescriptor("ReverseFullScreen", "ttReverseFullScreen", null, "btReverseFullScreen", "miReverseFullScreen", "ReverseFullScreen", "ReverseFullScreen_large", "atReverseFullScreen", false));

            // file
            AddDescriptor("FileMenu", new RibbonControlDescriptor("FileMenu", null, null, "btFileMenu", "miFileMenu", null, "FileMenu_large", "atFileMenu"));

            //account
            AddDescriptor("AccountMenu", new RibbonControlDescriptor("AccountMenu", "ttAccountMenu", "tdAccountMenu", null, "miAccountMenu", null, null, null), true);

            // cut
            AddDescriptor("Cut", new RibbonControlDescriptor("Cut", "ttCut", "tdCut", "btCut", "miCut", "Cut", "Cut_large", "atCut"));

            // copy
            AddDescriptor("Copy", new RibbonControlDescriptor("Copy", "ttCopy", "tdCopy", "btCopy", "miCopy", "Copy", "Copy_large", "atCopy"));

            // paste
            AddDescriptor("Paste", new RibbonControlDescriptor("Paste", "ttPaste", "tdPaste", "btPaste", "miPaste", "Paste", "Paste_large", "atPaste"));

            // bold
            AddDescriptor("BoldButton", new RibbonControlDescriptor("BoldButton", "ttBoldButton", "tdBoldButton", "btBoldButton", "miBoldButton", "BoldButton", "BoldButton_large", "atBoldButton"));

            // italic
            AddDescriptor("ItalicButton", new RibbonControlDescriptor("ItalicButton", "ttItalicButton", "tdItalicButton", "btItalicButton", "miItalicButton", "ItalicButton", "ItalicButton_large", "atItalicButton"));

            // underline
            AddDescriptor("UnderlineButton", new RibbonControlDescriptor("UnderlineButton", "ttUnderlineButton", "tdUnderlineButton", "btUnderlineButton", "miUnderlineButton", "UnderlineButton", "UnderlineButton_large", "atUnderlineButton"));

            // align left
            AddDescriptor("AlignLeft", new RibbonControlDescriptor("AlignLeft", "ttAlignLeft", "tdAlignLeft", "btAlignLeft", "miAlignLeft", "AlignLeft", "AlignLeft_large", "atAlignLeft"));

            // align center
            AddDescriptor("AlignHCenter", new RibbonControlDescriptor("AlignHCenter", "ttAlignHCenter", "tdAlignHCenter", "btAlignHCenter", "miAlignHCenter", "AlignHCenter", "AlignHCenter_large", "atAlignHCenter"));

            // align right
            AddDescriptor("AlignRight", new RibbonControlDescriptor("AlignRight", "ttAlignRight", "tdAlignRight", "btAlignRight", "miAlignRight", "AlignRight", "AlignRight_large", "atAlignRight"));

            // align justify
            AddDescriptor("AlignJustify", new RibbonControlDescriptor("AlignJustify", "ttAlignJustify", "tdAlignJustify", "btAlignJustify", "miAlignJustify", "AlignJustify", "AlignJustify_large", "atAlignJustify"));

            // find and replace
            AddDescriptor("FindReplace", new RibbonControlDescriptor("FindReplace", "ttFindReplace", "tdFindReplace", "btFindReplace", "miFindReplace", "FindReplace", "FindReplace_large", "atFindReplace"));

            // check for updates
            AddDescriptor("CheckForUpdates", new RibbonControlDescriptor("CheckForUpdates", "ttCheckForUpdates", checkForUpdateToolTipExplanation, "btCheckForUpdates", "miCheckForUpdates", "CheckForUpdates", "CheckForUpdates_large", "atCheckForUpdates"));

            // show grid
            AddDescriptor("ShowGrid", new RibbonControlDescriptor("ShowGrid", "ttShowGrid", "tdShowGrid", "btShowGrid", "miShowGrid", "ShowGrid", null, "atShowGrid", false));

            // navigate first black
            AddDescriptor("NavigatePageFirstBlack", new RibbonControlDescriptor("NavigatePageFirst", "ttNavigatePageFirst", "tdNavigatePageFirst", "btNavigatePageFirst", "miNavigatePageFirst", "NavigatePageFirstBlack", "NavigatePageFirstBlack_large", "atNavigatePageFirst", false));
            // navigate prev black
            AddDescriptor("NavigatePagePrevBlack", new RibbonControlDescriptor("NavigatePagePrev", "ttNavigatePagePrev", "tdNavigatePagePrev", "btNavigatePagePrev", "miNavigatePagePrev", "NavigatePagePrevBlack", "NavigatePagePrevBlack_large", "atNavigatePagePrev", false));
            // navigate next black
            AddDescriptor("NavigatePageNextBlack", new RibbonControlDescriptor("NavigatePageNext", "ttNavigatePageNext", "tdNavigatePageNext", "btNavigatePageNext", "miNavigatePageNext", "NavigatePageNextBlack", "NavigatePageNextBlack_large", "atNavigatePageNext", false));
            // navigate last
            AddDescriptor("NavigatePageLastBlack", new RibbonControlDescriptor("NavigatePageLast", "ttNavigatePageLast", "tdNavigatePageLast", "btNavigatePageLast", "miNavigatePageLast", "NavigatePageLastBlack", "NavigatePageLastBlack_large", "atNavigatePageLast", false));

            // zoom out
            AddDescriptor("ZoomOutBlack", new RibbonControlDescriptor("ZoomOut", "ttZoomOut", "tdZoomOut", "btZoomOut", "miZoomOut", "ZoomOutBlack", "ZoomOutBlack_large", "atZoomOut", false));
            // zoom in
            AddDescriptor("ZoomInBlack", new RibbonControlDescriptor("ZoomIn", "ttZoomIn", "tdZoomIn", "btZoomIn", "miZoomIn", "ZoomInBlack", "ZoomInBlack_large", "atZoomIn", false));

            // share file
            AddDescriptor("ShareEmailDocument", new RibbonControlDescriptor("ShareEmailDocument", "ttShareFile", "tdShareFile", "btShareFile", "miShareFile", "ShareFile", "SendLink_large", "atShareFile"));

            // Share - Compress - Send file
            AddDescriptor("ShareZipAndEmailDocument", new RibbonControlDescriptor("ShareZipAndEmailDocument", "ttZipAndShareFile", "tdZipAndShareFile", "btZipAndShareFile", "miZipAndShareFile", "ShareZipAndEmailDocument", "ShareZipAndEmailDocument_large", "atZipAndShareFile"));

            // Email - save as PDF
            AddDescriptor("ShareEmailDocumentAsPDF", new RibbonControlDescriptor("ShareEmailDocumentAsPDF", "ttShareAsPDF", "tdShareAsPDF", "btShareAsPDF", "miShareAsPDF", "ShareAsPDF", "ShareAsPDF_large", "atShareAsPDF"));

            // testing c++ crash
            AddDescriptor("TestCppCrash", new RibbonControlDescriptor("TestCppCrash", "ttTestCppCrash", "tdTestCppCrash", "miTestCppCrash", "miTestCppCrash", "TestCppCrash", "TestCppCrash_large", "atTestCppCrash"));

            // testing c# crash
            AddDescriptor("TestCsharpCrash", new RibbonControlDescriptor("TestCsharpCrash", "ttTestCsharpCrash", "tdTestCsharpCrash", "miTestCsharpCrash", "miTestCsharpCrash", "TestCsharpCrash", "TestCsharpCrash_large", "atTestCsharpCrash"));

            // delete cloud file
            AddDescriptor("DeleteCloudFile", new RibbonControlDescriptor("DeleteCloudFile", "ttDeleteCloudFile", "tdDeleteCloudFile", null, "miDeleteCloudFile", null, null, null, false));
            // rename cloud file
            AddDescriptor("RenameCloudFile", new RibbonControlDescriptor("RenameCloudFile", "ttRenameCloudFile", "tdRenameCloudFile", null, "miRenameCloudFile", null, null, null, false));
            // delete cloud folder
            AddDescriptor("DeleteCloudFolder", new RibbonControlDescriptor("DeleteCloudFolder", "ttDeleteCloudFolder", "tdDeleteCloudFolder", null, "miDeleteCloudFolder", null, null, null, false));
            // rename cloud folder
            AddDescriptor("RenameCloudFolder", new RibbonControlDescriptor("RenameCloudFolder", "ttRenameCloudFolder", "tdRenameCloudFolder", null, "miRenameCloudFolder", null, null, null, false));

            // A null in a slot where the prefix scheme would put a key leaves that slot empty;
            // here BackArrow has no bt key. Registering the entry up front also stops
            // GetDescriptor from building a btBackArrow key for this id later.
            AddDescriptor("BackArrow", new RibbonControlDescriptor("BackArrow", "ttBackArrow", "tdBackArrow", null, "miBackArrow", "BackArrow", "BackArrow_large", "atBackArrow",false));


            // land cow command
            AddDescriptor("XButtonLCC", new RibbonControlDescriptor("XButtonLCC", "ttXButtonLCC", "tdXButtonLCC", "btXButtonLCC", "miXButtonLCC", "XButton", "XButton_large", "atXButtonLCC", false));

            // Revision Author Property Change
            AddDescriptor("EditAuthor", new RibbonControlDescriptor("EditAuthor", "ttEditAuthor", "tdEditAuthor", "btEditAuthor", "miEditAuthor", "EditAuthor", "EditAuthor_large", "atEditAuthor", false));
            // Document property edit
            AddDescriptor("XButton", new RibbonControlDescriptor("XButton", "ttXButton", "tdXButton", "btXButton", "miXButton", "XButton", "XButton_large", "atXButton", false));

            // Open print file menu
            AddDescriptor("OpenPrintFileMenu", new RibbonControlDescriptor("OpenPrintFileMenu", "ttOpenPrintFileMenu", null, "btOpenPrintFileMenu", "miOpenPrintFileMenu", "printer", null, "atOpenPrintFileMenu", false));

            // Passes manual true explicitly, so EditInfoProperty enters the manual set even when
            // the default is switched off. It reuses the EditAuthor images and has no tt or td
            // key.
            AddDescriptor("EditInfoProperty", new RibbonControlDescriptor("EditInfoProperty", null, null,"btEditInfoProperty", "miEditInfoProperty",
                "EditAuthor", "EditAuthor_large", "atEditInfoProperty", false), true);

            // Repeat command
            AddDescriptor("Repeat", new RibbonControlDescriptor("Repeat", "ttRepeat", "tdRepeat", "btRepeat", "miRepeat", "Repeat", "Repeat_large", "atRepeat"));
            // Redo + Repeat command, as needed by MVPs
            AddDescriptor("RedoRepeat", new RibbonControlDescriptor("RedoRepeat", "ttRedoRepeat", "tdRedoRepeat", "btRedoRepeat", "miRedoRepeat", "Repeat", "Repeat_large", "atRedoRepeat"));

            // The same image name, CopyLinkShareMenu, fills both image slots, and the bt and at
            // slots are null.
            AddDescriptor("GetShareableLink", new RibbonControlDescriptor("GetShareableLink", "ttGetShareableLink", "tdGetShareableLink", null, "miGetShareableLink", "CopyLinkShareMenu", "CopyLinkShareMenu", null, false));

            // PAGE DESIGNER
            AddDescriptor("FontIncreaseCommon", new RibbonControlDescriptor("FontIncreaseCommon", "ttFontIncrease", "tdFontIncrease", "btFontIncrease", "miFontIncrease", "FontIncrease", "FontIncrease_large", "atFontIncrease"));
            // The Common-suffixed ids map to keys without the suffix: id FontDecreaseCommon uses
            // ttFontDecrease, tdFontDecrease and so on. GetDescriptor("FontDecrease") would
            // therefore not find this entry and would build a separate one.
            AddDescriptor("FontDecreaseCommon", new RibbonControlDescriptor("FontDecreaseCommon", "ttFontDecrease", "tdFontDecrease", "btFontDecrease", "miFontDecrease", "FontDecrease", "FontDecrease_large", "atFontDecrease"));
            // The small image name ParagraphDecreaseIndentDrawingImage does not follow the
            // id-based pattern that the large image name follows.
            AddDescriptor("ParagraphDecreaseIndentCommon", new RibbonControlDescriptor("ParagraphDecreaseIndentCommon", "ttParagraphDecreaseIndent", "tdParagraphDecreaseIndent", "btParagraphDecreaseIndent", "miParagraphDecreaseIndent", "ParagraphDecreaseIndentDrawingImage", "ParagraphDecreaseIndent_large", "atParagraphDecreaseIndent"));
            AddDescriptor("ParagraphIncreaseIndentCommon", new RibbonControlDescriptor("ParagraphIncreaseIndentCommon", "ttParagraphIncreaseIndent", "tdParagraphIncreaseIndent", "btParagraphIncreaseIndent", "miParagraphIncreaseIndent", "ParagraphIncreaseIndentDrawingImage", "ParagraphIncreaseIndent_large", "atParagraphIncreaseIndent"));
            AddDescriptor("ToggleSubscriptCommon", new RibbonControlDescriptor("ToggleSubscriptCommon", "ttToggleSubscript", "tdToggleSubscript", "btToggleSubscript", "miToggleSubscript", "ToggleSubscript", "ToggleSubscript_large", "atToggleSubscript"));
            AddDescriptor("ToggleSuperscriptCommon", new RibbonControlDescriptor("ToggleSuperscriptCommon", "ttToggleSuperscript", "tdToggleSuperscript", "btToggleSuperscript", "miToggleSuperscript", "ToggleSuperscript", "ToggleSuperscript_large", "atToggleSuperscript"));
            AddDescriptor("ToggleStrikethroughCommon", new RibbonControlDescriptor("ToggleStrikethroughCommon", "ttToggleStrikethrough", "tdToggleStrikethrough", "btToggleStrikethrough", "miToggleStrikethrough", "ToggleStrikethrough", "ToggleStrikethrough_large", "atToggleStrikethrough"));
            AddDescriptor("ClearFormattingCommon", new RibbonControlDescriptor("ClearFormattingCommon", "ttClearFormatting", "tdClearFormatting", "btClearFormatting", "miClearFormatting", "ClearFormatting", "ClearFormatting_large", "atClearFormatting"));
            // Both image slots are null, so AlignCommon supplies text and at keys only.
            AddDescriptor("AlignCommon", new RibbonControlDescriptor("AlignCommon", "ttAlign", "tdAlign", "btAlign", "miAlign", null, null, "atAlign"));
            AddDescriptor("ParagraphDirectionLTRCommon", new RibbonControlDescriptor("ParagraphDirectionLTRCommon", "ttParagraphDirectionLTR", "tdParagraphDirectionLTR", "btParagraphDirectionLTR", "miParagraphDirectionLTR", "ParagraphDirectionLTR", "ParagraphDirectionLTR_large", "atParagraphDirectionLTR"));
            AddDescriptor("ParagraphDirectionRTLCommon", new RibbonControlDescriptor("ParagraphDirectionRTLCommon", "ttParagraphDirectionRTL", "tdParagraphDirectionRTL", "btParagraphDirectionRTL", "miParagraphDirectionRTL", "ParagraphDirectionRTL", "ParagraphDirectionRTL_large", "atParagraphDirectionRTL"));
            // The third and fourth string slots both receive miRunImeCursorTests, so this entry
            // has no btRunImeCursorTests key.
            AddDescriptor("RunImeCursorTests", new RibbonControlDescriptor("RunImeCursorTests", "ttRunImeCursorTests", "tdRunImeCursorTests", "miRunImeCursorTests", "miRunImeCursorTests", "RunImeCursorTests", "RunImeCursorTests_large", "atRunImeCursorTests"));

            // The four ChangeInputTo entries have no image names, and like RunImeCursorTests they
            // put the mi key in both the bt and mi slots.
            AddDescriptor("ChangeInputToHiragana", new RibbonControlDescriptor("ChangeInputToHiragana", "ttChangeInputToHiragana", "tdChangeInputToHiragana", "miChangeInputToHiragana", "miChangeInputToHiragana", null, null, "atChangeInputToHiragana"));
            AddDescriptor("ChangeInputToHan", new RibbonControlDescriptor("ChangeInputToHan", "ttChangeInputToHan", "tdChangeInputToHan", "miChangeInputToHan", "miChangeInputToHan", null, null, "atChangeInputToHan"));
            AddDescriptor("ChangeInputToChinese", new RibbonControlDescriptor("ChangeInputToChinese", "ttChangeInputToChinese", "tdChangeInputToChinese", "miChangeInputToChinese", "miChangeInputToChinese", null, null, "atChangeInputToChinese"));
            AddDescriptor("ChangeInputToPolish", new RibbonControlDescriptor("ChangeInputToPolish", "ttChangeInputToPolish", "tdChangeInputToPolish", "miChangeInputToPolish", "miChangeInputToPolish", null, null, "atChangeInputToPolish"));

            // Picture Format Tab
            AddDescriptor("CropToShape", new RibbonControlDescriptor("CropToShape", "ttCropToShape", "tdCropToShape", "btCropToShape", "miCropToShape", "CropToShape", "CropToShape_large", "atCropToShape"));
            // None of the crop entries passes the manual flag, so each takes manual_by_default as
            // it stands when Initialize runs.
            AddDescriptor("CropToFill", new RibbonControlDescriptor("CropToFill", "ttCropToFill", "tdCropToFill", "btCropToFill", "miCropToFill", "CropToFill", "CropToFill_large", "atCropToFill"));
            AddDescriptor("CropToFit", new RibbonControlDescriptor("CropToFit", "ttCropToFit", "tdCropToFit", "btCropToFit", "miCropToFit", "CropToFit", "CropToFit_large", "atCropToFit"));
            // Crop uses CropStart as its small image, the same name CropStart's own entry uses,
            // while its large image stays Crop_large.
            AddDescriptor("Crop", new RibbonControlDescriptor("Crop", "ttCrop", "tdCrop", "btCrop", "miCrop", "CropStart", "Crop_large", "atCrop"));
            AddDescriptor("CropAspectRatio", new RibbonControlDescriptor("CropAspectRatio", "ttCropAspectRatio", "tdCropAspectRatio", "btCropAspectRatio", "miCropAspectRatio", null, null, "atCropAspectRatio"));
            // CropStart has no bt key but does have both images.
            AddDescriptor("CropStart", new RibbonControlDescriptor("CropStart", "ttCropStart", "tdCropStart", null, "miCropStart", "CropStart", "CropStart_large", "atCropStart"));

            // Object Ordering
            AddDescriptor("BringForward", new RibbonControlDescriptor("BringForward", "ttBringForward", "tdBringForward", "btBringForward", "miBringForward", "BringForward", "BringForward_large", "atBringForward"));
            AddDescriptor("SendBackward", new RibbonControlDescriptor("SendBackward", "ttSendBackward", "tdSendBackward", "btSendBackward", "miSendBackward", "SendBackward", "SendBackward_large", "atSendBackward"));
            AddDescriptor("SendToBack", new RibbonControlDescriptor("SendToBack", "ttSendToBack", "tdSendToBack", "btSendToBack", "miSendToBack", "SendToBack", "SendToBack_large", "atSendToBack"));
            AddDescriptor("BringToFront", new RibbonControlDescriptor("BringToFront", "ttBringToFront", "tdBringToFront", "btBringToFront", "miBringToFront", "BringToFront", "BringToFront_large", "atBringToFront"));
            // Group and Ungroup put the mi key in both the bt and mi slots.
            AddDescriptor("Group", new RibbonControlDescriptor("Group", "ttGroup", "tdGroup", "miGroup", "miGroup", "Group", "Group_large", "atGroup"));
            AddDescriptor("Ungroup", new RibbonControlDescriptor("Ungroup", "ttUngroup", "tdUngroup", "miUngroup", "miUngroup", "Ungroup", "Ungroup_large", "atUngroup"));

            // ShapeAlign as in PlayPoint
            AddDescriptor("ShapeAlign", new RibbonControlDescriptor("ShapeAlign", "ttShapeAlign", "tdShapeAlign", "btShapeAlign", "miShapeAlign", "ShapeAlignLeft", "ShapeAlign_large", null, false));
            // The ShapeAlign children use the same name for both images, leave the at slot null
            // and pass no ninth argument. The parent ShapeAlign above uses ShapeAlignLeft as its
            // small image and passes false.
            AddDescriptor("ShapeAlignLeft", new RibbonControlDescriptor("ShapeAlignLeft", "ttShapeAlignLeft", "tdShapeAlignLeft", "btShapeAlignLeft", "miShapeAlignLeft", "ShapeAlignLeft", "ShapeAlignLeft", null));
            AddDescriptor("ShapeAlignCenter", new RibbonControlDescriptor("ShapeAlignCenter", "ttShapeAlignCenter", "tdShapeAlignCenter", "btShapeAlignCenter", "miShapeAlignCenter", "ShapeAlignCenter", "ShapeAlignCenter", null));
            AddDescriptor("ShapeAlignRight", new RibbonControlDescriptor("ShapeAlignRight", "ttShapeAlignRight", "tdShapeAlignRight", "btShapeAlignRight", "miShapeAlignRight", "ShapeAlignRight", "ShapeAlignRight", null));
            AddDescriptor("ShapeAlignTop", new RibbonControlDescriptor("ShapeAlignTop", "ttShapeAlignTop", "tdShapeAlignTop", "btShapeAlignTop", "miShapeAlignTop", "ShapeAlignTop", "ShapeAlignTop", null));
            AddDescriptor("ShapeAlignMiddle", new RibbonControlDescriptor("ShapeAlignMiddle", "ttShapeAlignMiddle", "tdShapeAlignMiddle", "btShapeAlignMiddle", "miShapeAlignMiddle", "ShapeAlignMiddle", "ShapeAlignMiddle", null));
            AddDescriptor("ShapeAlignBottom", new RibbonControlDescriptor("ShapeAlignBottom", "ttShapeAlignBottom", "tdShapeAlignBottom", "btShapeAlignBottom", "miShapeAlignBottom", "ShapeAlignBottom", "ShapeAlignBottom", null));
            AddDescriptor("ShapeDistributeHorizontal", new RibbonControlDescriptor("ShapeDistributeHorizontal", "ttShapeDistributeHorizontal", "tdShapeDistributeHorizontal", "btShapeDistributeHorizontal", "miShapeDistributeHorizontal", "ShapeDistributeHorizontal", "ShapeDistributeHorizontal", null));
            AddDescriptor("ShapeDistributeVertical", new RibbonControlDescriptor("ShapeDistributeVertical", "ttShapeDistributeVertical", "tdShapeDistributeVertical", "btShapeDistributeVertical", "miShapeDistributeVertical", "ShapeDistributeVertical", "ShapeDistributeVertical", null));
            // ShapeAlignToSlide and ShapeAlignSelectedObjects carry only text keys; every image
            // slot and the at slot are null.
            AddDescriptor("ShapeAlignToSlide", new RibbonControlDescriptor("ShapeAlignToSlide", "ttShapeAlignToSlide", "tdShapeAlignToSlide", "btShapeAlignToSlide", "miShapeAlignToSlide", null, null, null));
            AddDescriptor("ShapeAlignSelectedObjects", new RibbonControlDescriptor("ShapeAlignSelectedObjects", "ttShapeAlignSelectedObjects", "tdShapeAlignSelectedObjects", "btShapeAlignSelectedObjects", "miShapeAlignSelectedObjects", null, null, null));

            // DuplicateShape has no images but keeps its at key.
            AddDescriptor("DuplicateShape", new RibbonControlDescriptor("DuplicateShape", "ttDuplicateShape", "tdDuplicateShape", "btDuplicateShape", "miDuplicateShape", null, null, "atDuplicateShape"));
            AddDescriptor("SaveAsPictureCommon", new RibbonControlDescriptor("SaveAsPictureCommon", "ttSaveAsPicture", "tdSaveAsPicture", "btSaveAsPicture", "miSaveAsPicture", "SaveAsPicture", "SaveAsPicture_large", "atSaveAsPicture"));
            // SaveOriginalPictureCommon borrows the InsertPicture images, as does
            // ChangePictureFile further down.
            AddDescriptor("SaveOriginalPictureCommon", new RibbonControlDescriptor("SaveOriginalPictureCommon", "ttSaveOriginalPicture", "tdSaveOriginalPicture", "btSaveOriginalPicture", "miSaveOriginalPicture", "InsertPicture", "InsertPicture_large", "atSaveOriginalPicture"));

            // toolbar used in both PS and DS
            AddDescriptor("SetNumberingValueCommon", new RibbonControlDescriptor("SetNumberingValueCommon", null, null, "btSetNumberingValue", "miNumberFormatting", null, null, "atSetNumberingValue"));
            // The bullet entry's mi key keeps the Common suffix (miSetBulletValueCommon), while
            // the numbering entry above uses miNumberFormatting. Neither entry has tt or td keys.
            AddDescriptor("SetBulletValueCommon", new RibbonControlDescriptor("SetBulletValueCommon", null, null, "btSetBulletValue", "miSetBulletValueCommon", null, null, "atSetBulletValue"));
            // LineSpacingCommon has a small image name but a null large one.
            AddDescriptor("LineSpacingCommon", new RibbonControlDescriptor("LineSpacingCommon", "ttLineSpacing", "tdLineSpacing", "btLineSpacing", "miLineSpacing", "LineSpacing", null, "atLineSpacing"));

            AddDescriptor("ChangePictureFile", new RibbonControlDescriptor("ChangePictureFile", "ttChangePictureFile", "tdChangePictureFile", "btChangePictureFile", "miChangePictureFile", "InsertPicture", "InsertPicture_large", "atChangePictureFile"));
            // ChangePictureOnline reuses the InsertOnlinePicture images rather than names built
            // from its id.
            AddDescriptor("ChangePictureOnline", new RibbonControlDescriptor("ChangePictureOnline", "ttChangePictureOnline", "tdChangePictureOnline", "btChangePictureOnline", "miChangePictureOnline", "InsertOnlinePicture", "InsertOnlinePicture_large", "atChangePictureOnline"));

            // Tabs - alignment
            AddDescriptor("TabAlignmentLeft", new RibbonControlDescriptor("TabAlignmentLeft", null, null, "TabsControl_AlignmentLeft", null, "TabAlignmentLeft", null, null, false));
            // The tab alignment entries fill only the bt slot, with TabsControl_ keys, and the
            // small image slot; all of them pass false.
            AddDescriptor("TabAlignmentCenter", new RibbonControlDescriptor("TabAlignmentCenter", null, null, "TabsControl_AlignmentCenter", null, "TabAlignmentCenter", null, null, false));
            AddDescriptor("TabAlignmentRight", new RibbonControlDescriptor("TabAlignmentRight", null, null, "TabsControl_AlignmentRight", null, "TabAlignmentRight", null, null, false));
            AddDescriptor("TabAlignmentDecimal", new RibbonControlDescriptor("TabAlignmentDecimal", null, null, "TabsControl_AlignmentDecimal", null, "TabAlignmentDecimal", null, null, false));
            AddDescriptor("TabAlignmentBar", new RibbonControlDescriptor("TabAlignmentBar", null, null, "TabsControl_AlignmentBar", null, "TabAlignmentBar", null, null, false));

            // Sync to TelreZo
            AddDescriptor("SyncToTelreZo", new RibbonControlDescriptor("SyncToTelreZo", "ttSyncToTelreZo", "tdSyncToTelreZo", "btSyncToTelreZo", "miSyncToTelreZo", "SyncToTelreZo", "SyncToTelreZo_large", "atSyncToTelreZo"));

            // Home Screen
            AddDescriptor("HomeScreen", new RibbonControlDescriptor("HomeScreen", "ttHomeScreen", null, "btHomeScreen", "miHomeScreen", "HomeScreen", null, "atHomeScreen"));

            //Live translate
            AddDescriptor("Translate", new RibbonControlDescriptor("Translate", "ttTranslate", "tdTranslate", "btTranslate", "miTranslate", "Translate", "Translate_large", null));
            // These Translate entries carry nothing but their Name. Registering them anyway means
            // GetDescriptor returns this all-null descriptor, not one with built keys such as
            // ttReloadTranslate and a true ninth argument.
            AddDescriptor("ReloadTranslate", new RibbonControlDescriptor("ReloadTranslate", null, null, null, null, null, null, null));
            AddDescriptor("CloseTranslate", new RibbonControlDescriptor("CloseTranslate", null, null, null, null, null, null, null));
            AddDescriptor("DownloadTranslate", new RibbonControlDescriptor("DownloadTranslate", null, null,  null, null, null, null, null));
            AddDescriptor("SelectTranslateLanguages", new RibbonControlDescriptor("SelectTranslateLanguages", null, null, null, null, null, null, null));
            
            //AI Assistant
            AddDescriptor("AIAssistant", new RibbonControlDescriptor("AIAssistant", "ttAIAssistant", "tdAIAssistant", "btAIAssistant", "miAIAssistant", "AIAssistant", "AIAssistant_FREE_Large", null));

            //Elements
            AddDescriptor("ChartElements", new RibbonControlDescriptor("ChartElements", "ttChartElements", "tdChartElements", "btChartElements", "miChartElements", "ChartElements", "ChartElements_large", "atChartElements"), true);

            //Layout
            AddDescriptor("ChartLayout", new RibbonControlDescriptor("ChartLayout", "ttChartLayout", "tdChartLayout", "btChartLayout", "miChartLayout", "ChartLayout", "ChartLayout_large", "atChartLayout", false), true);

            //Style
            AddDescriptor("ChartStyles", new RibbonControlDescriptor("ChartStyles", "ttChartStyles", "tdChartStyles", "btChartStyles", "miChartStyles", "ChartStyles", "ChartStyles_large", "atChartStyles", false), true);

            //SwitchRowsColumns
            AddDescriptor("ChartSwitchRowsColumns", new RibbonControlDescriptor("ChartSwitchRowsColumns", "ttChartSwitchRowsColumns", "tdChartSwitchRowsColumns", "btChartSwitchRowsColumns", "miChartSwitchRowsColumns", "ChartSwitchRowsColumns", "ChartSwitchRowsColumns_large", "atChartSwitchRowsColumns"), true);

            //Axes
            AddDescriptor("ChartAxes", new RibbonControlDescriptor("ChartAxes", "ttChartAxes", "tdChartAxes", "btChartAxes", "miChartAxes", null, null, "atChartAxes", false), true);
            // The chart entries here pass manual true explicitly, so they all land in
            // manualControlDescriptors regardless of manual_by_default.
            AddDescriptor("ChartAxesPrimaryHorizontal", new RibbonControlDescriptor("ChartAxesPrimaryHorizontal", "ttChartAxesPrimaryHorizontal", "tdChartAxesPrimaryHorizontal", "btChartAxesPrimaryHorizontal", "miChartAxesPrimaryHorizontal", null, null, "atChartAxesPrimaryHorizontal"), true);
            AddDescriptor("ChartAxesPrimaryVertical", new RibbonControlDescriptor("ChartAxesPrimaryVertical", "ttChartAxesPrimaryVertical", "tdChartAxesPrimaryVertical", "btChartAxesPrimaryVertical", "miChartAxesPrimaryVertical", null, null, "atChartAxesPrimaryVertical"), true);
            AddDescriptor("ChartAxesDepth", new RibbonControlDescriptor("ChartAxesDepth", "ttChartAxesDepth", "tdChartAxesDepth", "btChartAxesDepth", "miChartAxesDepth", null, null, "atChartAxesDepth"), true);

            //ChartTitle
            AddDescriptor("ChartTitle", new RibbonControlDescriptor("ChartTitle", "ttChartTitle", "tdChartTitle", "btChartTitle", "miChartTitle", null, null, "atChartTitle", false), true);
            // The title choices follow the ChartTitle parent's pattern: text and at keys only, no
            // image names.
            AddDescriptor("ChartTitleNone", new RibbonControlDescriptor("ChartTitleNone", "ttChartTitleNone", "tdChartTitleNone", "btChartTitleNone", "miChartTitleNone", null, null, "atChartTitleNone"), true);
            AddDescriptor("ChartTitleAbove", new RibbonControlDescriptor("ChartTitleAbove", "ttChartTitleAbove", "tdChartTitleAbove", "btChartTitleAbove", "miChartTitleAbove", null, null, "atChartTitleAbove"), true);

            //DatalabelOptions
            AddDescriptor("ChartDatalabels", new RibbonControlDescriptor("ChartDatalabels", "ttChartDatalabels", "tdChartDatalabels", "btChartDatalabels", "miChartDatalabels", null, null, "atChartDatalabels", false), true);

            //GridlineOptions
            AddDescriptor("ChartGridlines", new RibbonControlDescriptor("ChartGridlines", "ttChartGridlines", "tdChartGridlines", "btChartGridlines", "miChartGridlines", null, null, "atChartGridlines"), true);
            // Each gridline entry is an explicit manual entry with null image slots.
            AddDescriptor("ChartGridlinesHMajor", new RibbonControlDescriptor("ChartGridlinesHMajor", "ttChartGridlinesHMajor", "tdChartGridlinesHMajor", "btChartGridlinesHMajor", "miChartGridlinesHMajor", null, null, "atChartGridlinesHMajor"), true);
            AddDescriptor("ChartGridlinesVMajor", new RibbonControlDescriptor("ChartGridlinesVMajor", "ttChartGridlinesVMajor", "tdChartGridlinesVMajor", "btChartGridlinesVMajor", "miChartGridlinesVMajor", null, null, "atChartGridlinesVMajor"), true);
            AddDescriptor("ChartGridlinesHMinor", new RibbonControlDescriptor("ChartGridlinesHMinor", "ttChartGridlinesHMinor", "tdChartGridlinesHMinor", "btChartGridlinesHMinor", "miChartGridlinesHMinor", null, null, "atChartGridlinesHMinor"), true);
            AddDescriptor("ChartGridlinesVMinor", new RibbonControlDescriptor("ChartGridlinesVMinor", "ttChartGridlinesVMinor", "tdChartGridlinesVMinor", "btChartGridlinesVMinor", "miChartGridlinesVMinor", null, null, "atChartGridlinesVMinor"), true);
            AddDescriptor("ChartGridlinesDepthMajor", new RibbonControlDescriptor("ChartGridlinesDepthMajor", "ttChartGridlinesDepthMajor", "tdChartGridlinesDepthMajor", "btChartGridlinesDepthMajor", "miChartGridlinesDepthMajor", null, null, "atChartGridlinesDepthMajor"), true);
            AddDescriptor("ChartGridlinesDepthMinor", new RibbonControlDescriptor("ChartGridlinesDepthMinor", "ttChartGridlinesDepthMinor", "tdChartGridlinesDepthMinor", "btChartGridlinesDepthMinor", "miChartGridlinesDepthMinor", null, null, "atChartGridlinesDepthMinor"), true);

            //Legend
            AddDescriptor("ChartLegend", new RibbonControlDescriptor("ChartLegend", "ttChartLegend", "tdChartLegend", "btChartLegend", "miChartLegend", null, null, "atChartLegend", false), true);
            // The legend position entries are registered the same way as the gridline ones.
            AddDescriptor("ChartLegendNone", new RibbonControlDescriptor("ChartLegendNone", "ttChartLegendNone", "tdChartLegendNone", "btChartLegendNone", "miChartLegendNone", null, null, "atChartLegendNone"), true);
            AddDescriptor("ChartLegendRight", new RibbonControlDescriptor("ChartLegendRight", "ttChartLegendRight", "tdChartLegendRight", "btChartLegendRight", "miChartLegendRight", null, null, "atChartLegendRight"), true);
            AddDescriptor("ChartLegendTop", new RibbonControlDescriptor("ChartLegendTop", "ttChartLegendTop", "tdChartLegendTop", "btChartLegendTop", "miChartLegendTop", null, null, "atChartLegendTop"), true);
            AddDescriptor("ChartLegendTopRight", new RibbonControlDescriptor("ChartLegendTopRight", "ttChartLegendTopRight", "tdChartLegendTopRight", "btChartLegendTopRight", "miChartLegendTopRight", null, null, "atChartLegendTopRight"), true);
            AddDescriptor("ChartLegendLeft", new RibbonControlDescriptor("ChartLegendLeft", "ttChartLegendLeft", "tdChartLegendLeft", "btChartLegendLeft", "miChartLegendLeft", null, null, "atChartLegendLeft"), true);
            AddDescriptor("ChartLegendBottom", new RibbonControlDescriptor("ChartLegendBottom", "ttChartLegendBottom", "tdChartLegendBottom", "btChartLegendBottom", "miChartLegendBottom", null, null, "atChartLegendBottom"), true);

            // ChartDataLabel
            AddDescriptor("ChartDLabelPositionCenter", new RibbonControlDescriptor("ChartDLabelPositionCenter", "ttChartDLabelPositionCenter", "tdChartDLabelPositionCenter", "btChartDLabelPositionCenter", "miChartDLabelPositionCenter", null, null, "atChartDLabelPositionCenter", false));
            // From here the data label, error bar and trendline entries omit the manual argument,
            // so whether they are manual depends on manual_by_default when Initialize runs.
            // ChartDLabelPositionCenter, just above, is the only data label entry that passes
            // false as its ninth argument.
            AddDescriptor("ChartDLabelPositionLeft", new RibbonControlDescriptor("ChartDLabelPositionLeft", "ttChartDLabelPositionLeft", "tdChartDLabelPositionLeft", "btChartDLabelPositionLeft", "miChartDLabelPositionLeft", null, null, "atChartDLabelPositionLeft"));
            AddDescriptor("ChartDLabelPositionRight", new RibbonControlDescriptor("ChartDLabelPositionRight", "ttChartDLabelPositionRight", "tdChartDLabelPositionRight", "btChartDLabelPositionRight", "miChartDLabelPositionRight", null, null, "atChartDLabelPositionRight"));
            AddDescriptor("ChartDLabelPositionAbove", new RibbonControlDescriptor("ChartDLabelPositionAbove", "ttChartDLabelPositionAbove", "tdChartDLabelPositionAbove", "btChartDLabelPositionAbove", "miChartDLabelPositionAbove", null, null, "atChartDLabelPositionAbove"));
            AddDescriptor("ChartDLabelPositionBelow", new RibbonControlDescriptor("ChartDLabelPositionBelow", "ttChartDLabelPositionBelow", "tdChartDLabelPositionBelow", "btChartDLabelPositionBelow", "miChartDLabelPositionBelow", null, null, "atChartDLabelPositionBelow"));
            AddDescriptor("ChartDLabelPositionInsideEnd", new RibbonControlDescriptor("ChartDLabelPositionInsideEnd", "ttChartDLabelPositionInsideEnd", "tdChartDLabelPositionInsideEnd", "btChartDLabelPositionInsideEnd", "miChartDLabelPositionInsideEnd", null, null, "atChartDLabelPositionInsideEnd"));
            AddDescriptor("ChartDLabelPositionInsideBase", new RibbonControlDescriptor("ChartDLabelPositionInsideBase", "ttChartDLabelPositionInsideBase", "tdChartDLabelPositionInsideBase", "btChartDLabelPositionInsideBase", "miChartDLabelPositionInsideBase", null, null, "atChartDLabelPositionInsideBase"));
            AddDescriptor("ChartDLabelPositionOutsideEnd", new RibbonControlDescriptor("ChartDLabelPositionOutsideEnd", "ttChartDLabelPositionOutsideEnd", "tdChartDLabelPositionOutsideEnd", "btChartDLabelPositionOutsideEnd", "miChartDLabelPositionOutsideEnd", null, null, "atChartDLabelPositionOutsideEnd"));
            AddDescriptor("ChartDLabelPositionBestFit", new RibbonControlDescriptor("ChartDLabelPositionBestFit", "ttChartDLabelPositionBestFit", "tdChartDLabelPositionBestFit", "btChartDLabelPositionBestFit", "miChartDLabelPositionBestFit", null, null, "atChartDLabelPositionBestFit"));
            // ChartDLabelShow follows the same null-image pattern as the position entries.
            AddDescriptor("ChartDLabelShow", new RibbonControlDescriptor("ChartDLabelShow", "ttChartDLabelShow", "tdChartDLabelShow", "btChartDLabelShow", "miChartDLabelShow", null, null, "atChartDLabelShow"));

            //MoreOptions
            AddDescriptor("ChartMoreOptions", new RibbonControlDescriptor("ChartMoreOptions", "ttChartMoreOptions", "tdChartMoreOptions", "btChartMoreOptions", "miChartMoreOptions", "Format_Chart", "ChartMoreOptions_large", "atChartMoreOptions"));

            //ErrorBars
            AddDescriptor("ChartErrorBars", new RibbonControlDescriptor("ChartErrorBars", "ttChartErrorBars", "tdChartErrorBars", "btChartErrorBars", "miChartErrorBars", null, null, "atChartErrorBars"));
            // The error bar entries have no image names; their text and at keys follow the id.
            AddDescriptor("ChartErrorBarsFixedVal", new RibbonControlDescriptor("ChartErrorBarsFixedVal", "ttChartErrorBarsFixedVal", "tdChartErrorBarsFixedVal", "btChartErrorBarsFixedVal", "miChartErrorBarsFixedVal", null, null, "atChartErrorBarsFixedVal"));
            AddDescriptor("ChartErrorBarsPercentage", new RibbonControlDescriptor("ChartErrorBarsPercentage", "ttChartErrorBarsPercentage", "tdChartErrorBarsPercentage", "btChartErrorBarsPercentage", "miChartErrorBarsPercentage", null, null, "atChartErrorBarsPercentage"));
            AddDescriptor("ChartErrorBarStdDev", new RibbonControlDescriptor("ChartErrorBarStdDev", "ttChartErrorBarStdDev", "tdChartErrorBarStdDev", "btChartErrorBarStdDev", "miChartErrorBarStdDev", null, null, "atChartErrorBarStdDev"));
            AddDescriptor("ChartErrorBarStdErr", new RibbonControlDescriptor("ChartErrorBarStdErr", "ttChartErrorBarStdErr", "tdChartErrorBarStdErr", "btChartErrorBarStdErr", "miChartErrorBarStdErr", null, null, "atChartErrorBarStdErr"));

            // Trendlines
            AddDescriptor("ChartTrendline", new RibbonControlDescriptor("ChartTrendline", "ttChartTrendline", "tdChartTrendline", "btChartTrendline", "miChartTrendline", null, null, "atChartTrendline"));
            // The trendline entries follow the same pattern. Because of AddDescriptor's keep-first
            // rule, none of them replaces an entry the application manager registered earlier
            // under the same id.
            AddDescriptor("ChartTrendlineLin", new RibbonControlDescriptor("ChartTrendlineLin", "ttChartTrendlineLin", "tdChartTrendlineLin", "btChartTrendlineLin", "miChartTrendlineLin", null, null, "atChartTrendlineLin"));
            AddDescriptor("ChartTrendlinePoly", new RibbonControlDescriptor("ChartTrendlinePoly", "ttChartTrendlinePoly", "tdChartTrendlinePoly", "btChartTrendlinePoly", "miChartTrendlinePoly", null, null, "atChartTrendlinePoly"));
            AddDescriptor("ChartTrendline2PeriodMovAvg", new RibbonControlDescriptor("ChartTrendline2PeriodMovAvg", "ttChartTrendline2PeriodMovAvg", "tdChartTrendline2PeriodMovAvg", "btChartTrendline2PeriodMovAvg", "miChartTrendline2PeriodMovAvg", null, null, "atChartTrendline2PeriodMovAvg"));
            AddDescriptor("ChartTrendlinePow", new RibbonControlDescriptor("ChartTrendlinePow", "ttChartTrendlinePow", "tdChartTrendlinePow", "btChartTrendlinePow", "miChartTrendlinePow", null, null, "atChartTrendlinePow"));
            AddDescriptor("ChartTrendlineLog", new RibbonControlDescriptor("ChartTrendlineLog", "ttChartTrendlineLog", "tdChartTrendlineLog", "btChartTrendlineLog", "miChartTrendlineLog", null, null, "atChartTrendlineLog"));
            AddDescriptor("ChartTrendlineExp", new RibbonControlDescriptor("ChartTrendlineExp", "ttChartTrendlineExp", "tdChartTrendlineExp", "btChartTrendlineExp", "miChartTrendlineExp", null, null, "atChartTrendlineExp"));
        }

        // used to regenerate commands file
        private static void RegenerateCommandsFile()
        {
        }
    }
}
