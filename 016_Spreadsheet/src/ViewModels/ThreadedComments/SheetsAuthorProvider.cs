/*
 * Supplies the comment pane with the current author and with display names for author ids. The
 * current author is read from the main window's OfficeWindowViewModel document. Other ids are
 * resolved through ExcelLib.GetPersonInfo and cached in a dictionary held by this instance.
 */
using ExcelLibInterop;
using MiraLor;
using MiraLor.ViewModels;
using OfficeSuite.Wpf.Controls.Comments;
using Prism.Mvvm;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels.SideBars;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using OfficeSuite;
using OfficeSuite.Localization.Resources;

namespace Spreadsheet.ViewModels.ThreadedComments
{
    public class SheetsAuthorProvider: ICurrentAuthorProvider
    {
        #region ICurrentAuthorProvider
        /// <summary>
        /// Built on the first read of CurrentAuthor and returned unchanged on every later read.
        /// </summary>
        private OfficeAuthorModel _authorModel;
        public OfficeAuthorModel CurrentAuthor
        {
            get
            {
                if (_authorModel == null)
                {
                    _authorModel = new OfficeAuthorModel();
                    OfficeWindowViewModel officeWindowViewModel = (EldaNix.Current.MainWindow as Window)?.DataContext as OfficeWindowViewModel;
                    // If there is no main window, its DataContext is not an OfficeWindowViewModel,
                    // or it has no document, the null-conditional chain yields null and the name
                    // falls back to "???". Description simply mirrors Name.
                    _authorModel.Name = officeWindowViewModel?.Document != null ? officeWindowViewModel.Document.CurrentAuthor : "???";
                    _authorModel.Description = _authorModel.Name;
                    _authorModel.Type = AuthorType.Windows;
                }
                return _authorModel;
            }
        }

        public void Initialize()
        {
        }

        public void Shutdown()
        {
        }

        /// <summary>
        /// Cache of ids already resolved through ExcelLib, created on the first lookup of a
        /// non-empty id.
        /// </summary>
        Dictionary<System.Guid, PersonInfoUI> _authors;
        public string GetAuthorDisplayName(System.Guid id)
        {
            string displayName;
            // Guid.Empty stands for the current user, so the name comes from the open document, or
            // is an empty string when there is none.
            if (id.Equals(System.Guid.Empty))
            {
                OfficeWindowViewModel officeWindowViewModel = (EldaNix.Current.MainWindow as Window)?.DataContext as OfficeWindowViewModel;
                displayName = officeWindowViewModel?.Document?.CurrentAuthor ?? "";
            }
            else
            {
                if (_authors == null)
                {
                    _authors = new Dictionary<System.Guid, PersonInfoUI>();
                }
                PersonInfoUI personInfo = null;
                if (!_authors.TryGetValue(id, out personInfo))
                {
                    // On a cache miss the lookup fills personInfo by ref. A failed lookup returns
                    // "???" without caching anything, so the same id is looked up again on the
                    // next call.
                    if (!ExcelLib.GetPersonInfo(id, ref personInfo))
                    {
                        return "???";
                    }
                    _authors[id] = personInfo;
                }
                displayName = personInfo.displayName;
            }
            return displayName;
        }
        #endregion
    }
}
