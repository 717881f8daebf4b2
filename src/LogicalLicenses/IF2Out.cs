using Agilent.SA.PhysicalLicenseInterfaces;

using Agilent.SA.LicenseCommonInterfaces;

namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// License Key IF2OUT
    /// </summary>
    public class IF2Out : LogicalLicenseBase
    {
        /// <summary>
        /// Option code for IF2 Out's. Refers to option.
        /// </summary>
        public const string OptionH1G = "H1G"; // 160 MHz bandwidth. Use LicenseModelArg attribute.

        /// <summary>
        /// Option code for IF2 Out's. Refers to option.
        /// </summary>
        public const string OptionB1G = "B1G"; // 1 GHz bandwidth. Use LicenseModelArg attribute.

        /// <summary>
        /// Constructor.
        /// </summary>
        public IF2Out()
        {
            // IF2Out has no single option code; it is matched only through the SA special group
            // below.
            Feature = "IF2Out";
            DisplayFeature = Feature;
            // Either H1G or H1B-style bandwidth option inside an SA group key enables IF2Out; the
            // trailing true flags this group registration.
            AddId(LicenseSpecialGroupEnum.Sa, new SpecialGroupAcceptOptSubsetFilter(LicenseSpecialGroupEnum.Sa, new[] { OptionH1G, OptionB1G }), true);
        }
    }
}
