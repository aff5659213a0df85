/*
 * Banner view model for formula errors, with replace and review commands assigned by its creator
 * and a flag controlling whether its buttons show.
 */
using System.Windows.Input;

namespace MiraLor.Banderols.UI.FormulaErrorsBanderol
{
    public class FormulaErrorsBanderolViewModel : BanderolViewModel
    {
        /// <summary>
        /// Buttons start visible; the setter goes through SetProperty so bound views can follow
        /// changes.
        /// </summary>
        private bool _isButtonsVisible = true;
        public bool IsButtonsVisible
        {
            get
            {
                return _isButtonsVisible;
            }
            set
            {
                SetProperty(ref _isButtonsVisible, value);
            }
        }

        public ICommand? ReplaceWrongFormulasCommand { get; set; }
        
        public ICommand? ReviewWrongFormulasCommand { get; set; }
    }
}
