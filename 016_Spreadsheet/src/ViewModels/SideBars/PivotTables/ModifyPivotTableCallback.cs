using ExcelLibInterop;
using System;
using System.Windows;

namespace Spreadsheet.ViewModels.SideBars.PivotTables {
    /// <summary>
    /// Callback class for modifying pivot table operations(i.e. MakeExtraHeadersPivotTable)
    /// </summary>
    public class ModifyPivotTableCallback : AsyncTaskCallback {
        AsyncTaskCallback _parent;
        FieldsViewModel _fieldsVm;

        /// <summary>
        /// The error of the current operation. should be set directly by calling SetError.
        /// </summary>
        public int Error { get; private set; }

        public ModifyPivotTableCallback(AsyncTaskCallback parent, FieldsViewModel fieldsVm)
        {
            this._parent = parent;
            this._fieldsVm = fieldsVm;
        }

        /// <summary>
        /// The reload is only queued, so the parent's End runs first and does not wait for it. On
        /// failure the panel is rebuilt from the selected pivot's current build data.
        /// </summary>
        public void End(bool result)
        {
            // in case of an error we need to update the pivot table UI to make sure we are in sync with it
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate ()
            {
                if (result == false)
                    this._fieldsVm.UpdateFromModel(ExcelLib.GetSelectedPivotBuildData());
            });

            this._parent.End(result);
        }

        public ProgressBar Progress()
        {
            return _parent.Progress();
        }

        public bool Start()
        {
            return _parent.Start();
        }

        /// <summary>
        /// Error is only stored here and is not passed on to the parent callback.
        /// </summary>
        public void SetError(int error)
        {
            Error = error;
        }
    }
}
