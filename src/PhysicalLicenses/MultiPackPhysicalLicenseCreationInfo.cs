/*
 * Describes a multi-pack license before it exists: feature, version and description, plus a total
 * slot count. CreateInstance passes this object to MultiPackPhysicalLicenseBase, which copies
 * TotalNumSlots into its NumSlots.
 */
namespace Agilent.SA.PhysicalLicenses
{
    using Agilent.SA.LicenseCommonInterfaces;
    using Agilent.SA.LicenseHandlerInterfaces;
    using Agilent.SA.PhysicalLicenseInterfaces;

    public class MultiPackPhysicalLicenseCreationInfo : PhysicalLicenseCreationInfo
    {
        #region Constructors

        public MultiPackPhysicalLicenseCreationInfo(string _feature, string _version, string _description, int _totalNumSlots)
            : base(_feature, _version, _description)
        {
            this.TotalNumSlots = _totalNumSlots;
        }
        #endregion

        public int TotalNumSlots { get; set; }

        public override IPhysicalLicense CreateInstance(ILicenseHandler licenseHandler, string installedLicenseVersion)
        {
            // Because it passes itself, the new license's slot count reflects TotalNumSlots at the
            // moment of creation, not any later change.
            return new MultiPackPhysicalLicenseBase(licenseHandler, this, installedLicenseVersion);
        }

        public override string ToString()
        {
            return string.Format("{0} - {1}, {2} slots", this.Key, this.Description, this.TotalNumSlots);
        }
    }
}
