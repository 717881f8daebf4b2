using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;
using System;

namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// For Logical Licenses with a single option code and SA Instrument licensing
    /// </summary>
    abstract public class SimpleHwLogicalLicense : LogicalLicenseBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="opt">Option code</param>
        /// <param name="name">Feature family name</param>
        public SimpleHwLogicalLicense(String opt, String name)
        {
            // Display name defaults to the feature name; subclasses may overwrite it after this
            // constructor runs.
            Feature = name;
            DisplayFeature = name;
            // The single option code is registered under the AppSw group.
            AddId(opt, LicenseCommonInterfaces.GroupByEnum.AppSw);
        }
    }

    /// <summary>
    /// For Logical Licenses with a single option code and SA Instrument licensing
    /// </summary>
    abstract public class SimpleHwLogicalLicenseNoDisplayTerm : SimpleHwLogicalLicense
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="opt">Option code</param>
        /// <param name="name">Feature family name</param>
        public SimpleHwLogicalLicenseNoDisplayTerm(String opt, String name)
            : base(opt, name)
        {
        }
        /// <summary>
        /// Left empty so no termination warning is shown for these hardware options.
        /// </summary>
        protected override void DisplayTerminationWarningMessage(Int32 seconds)
        {
        }
    }

}
