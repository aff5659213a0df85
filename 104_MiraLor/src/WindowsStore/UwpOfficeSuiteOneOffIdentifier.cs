/*
 * Reports whether the running app matches one of two listed package family names by delegating
 * Detect to a UwpPackageIdentifier built over that set.
 */
using System.Collections.Generic;

namespace MiraLor.WindowsStore
{
    public class UwpOfficeSuiteOneOffIdentifier
    {
        readonly HashSet<string> oneOffPackageFamilyNames = new HashSet<string>()
        {
            "QuareFen.OfficeSuite2023_8m57vzdwnbybp",
            "QuareFen.OfficeSuiteOneOff2021Test_8m57vzdwnbybp",
        };

        private readonly UwpPackageIdentifier officeOneOffPackageIdentifier;

        public UwpOfficeSuiteOneOffIdentifier()
        {
            // Field initializers run before the constructor body, so the set is already filled
            // when it is passed here.
            officeOneOffPackageIdentifier = new UwpPackageIdentifier(oneOffPackageFamilyNames);
        }

        public bool Detect()
        {
            return officeOneOffPackageIdentifier.Detect();
        }
    }
}
