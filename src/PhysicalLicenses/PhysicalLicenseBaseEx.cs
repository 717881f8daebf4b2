/*
 * Builds a physical license from either raw fields or a creation info, resolving a wildcard
 * version and the enhancement level on the way. When the creation info's version is "*", the
 * installed license version replaces it. The enhancement table is then queried with the date of
 * whichever version applies.
 */
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;
using System;

namespace Agilent.SA.PhysicalLicenses
{
    public class PhysicalLicenseBaseEx : PhysicalLicenseBase
    {
        /// <summary>
        /// Enhancement Level 0 is the base for a feature (unenhanced level)
        /// </summary>
        public PhysicalLicenseBaseEx(ILicenseHandler licenseHandler, string feature, string ver, string desc, EnablesUiType enablesUI = EnablesUiType.None, int enhancementLevel = 0)
            : base(licenseHandler, feature, ver, desc, enablesUI, enhancementLevel)
        {
        }

        /// <summary>
        /// The version chosen here and the version GetEnhancementLevel uses come from the same "*"
        /// test, so they always agree.
        /// </summary>
        public PhysicalLicenseBaseEx(ILicenseHandler licenseHandler, IPhysicalLicenseCreationInfo createInfo, string installedLicenseVersion)
            : this(licenseHandler, createInfo.Feature, createInfo.Version == "*" ? installedLicenseVersion : createInfo.Version, createInfo.Description, createInfo.EnablesUI, GetEnhancementLevel(createInfo, installedLicenseVersion))
        {
        }

        private static int GetEnhancementLevel(IPhysicalLicenseCreationInfo createInfo, string installedLicenseVersion)
        {
            // With a wildcard, the key carries no concrete version, so the installed version
            // string is converted to a date instead of using Key.VersionAsDate.
            if (createInfo.Version == "*")
            {
                return createInfo.EnhancementLevel.GetLevel(PhysicalLicenseVersion.VersionStringToDate(installedLicenseVersion));
            }
            else
            {
                return createInfo.EnhancementLevel.GetLevel(createInfo.Key.VersionAsDate);
            }
        }
    }
}
