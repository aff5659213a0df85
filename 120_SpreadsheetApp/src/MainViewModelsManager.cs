/*
 * Keeps a set of spreadsheet document view models and tracks which one is active. Setting
 * ActiveViewModel deactivates the old model before activating the new one. Register and UnRegister
 * add models to the set or remove them from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SpreadsheetApp;

namespace SpreadsheetApp
{
    internal class MainViewModelsManager
    {
        private SpreadsheetDocumentViewModel activeViewModel;

        private HashSet<SpreadsheetDocumentViewModel> viewmodels;

        internal MainViewModelsManager()
        {
            this.viewmodels = new HashSet<SpreadsheetDocumentViewModel>();
        }

        internal SpreadsheetDocumentViewModel ActiveViewModel
        {
            get
            {
                return this.activeViewModel;
            }

            set
            {
                // Assigning the current instance again does nothing, so Activate is never called
                // twice in a row. Assigning null deactivates the old model and leaves no model
                // active.
                if (this.activeViewModel != value)
                {
                    if (this.activeViewModel != null)
                    {
                        this.activeViewModel.Deactivate();
                    }

                    this.activeViewModel = value;
                    if (value != null)
                    {
                        this.activeViewModel.Activate();
                    }
                }
            }
        }

        internal void Register(SpreadsheetDocumentViewModel model)
        {
            if (!this.viewmodels.Contains(model))
            {
                this.viewmodels.Add(model);
            }
        }

        /// <summary>
        /// Removing a model that was never registered does nothing.
        /// </summary>
        internal void UnRegister(SpreadsheetDocumentViewModel model)
        {
            if (this.viewmodels.Contains(model))
            {
                this.viewmodels.Remove(model);
            }
        }
    }
}
