/*
 * Paper-source (tray) option pairing an integer Id with a display value and an XmlValue; equality
 * and hashing use only Id, so two options with the same Id but different text are equal.
 */
using QuareFen.Localization.Resources;
using System;

namespace MiraLor
{
    public class PaperSourceViewModel : IEquatable<PaperSourceViewModel>
    {
        public static readonly int PrinterAutomaticallySelectsTray = 1;
        /// <summary>
        /// The shared default option uses Id PrinterAutomaticallySelectsTray and the default
        /// XmlValue.
        /// </summary>
        public static PaperSourceViewModel Default { get; } = new PaperSourceViewModel(PrinterAutomaticallySelectsTray, SharedStrings.PageSetup_PaperTab_PaperSource_DefaultTray, default);

        public PaperSourceViewModel(int id, object displayValue, XmlValue xmlValue)
        {
            Id = id;
            DisplayValue = displayValue;
            XmlValue = xmlValue;
        }

        public int Id { get; set; }
        public object DisplayValue { get; set; }
        public XmlValue XmlValue { get; set; }

        #region IEquatable<PaperSourceViewModel> Members

        /// <summary>
        /// Only Id is compared; DisplayValue and XmlValue are ignored.
        /// </summary>
        public bool Equals(PaperSourceViewModel other)
        {
            return Id.Equals(other.Id);
        }

        public override bool Equals(object obj)
        {
            // Null or any other type compares as unequal.
            var pfiSource = obj as PaperSourceViewModel;
            return pfiSource != null && Equals(pfiSource);
        }

        public override int GetHashCode()
        {
            // Hashing uses Id, matching Equals.
            return Id.GetHashCode();
        }

        #endregion
    }
}
