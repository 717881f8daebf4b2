/*
 * Holds a slot count alongside an ordinary physical license, taken from a multi-pack creation info
 * when one builds it. Any other creation info leaves the count at zero, because the field is never
 * assigned otherwise.
 */
namespace Agilent.SA.PhysicalLicenses
{
    using Agilent.SA.LicenseCommonInterfaces;
    using Agilent.SA.LicenseHandlerInterfaces;
    using Agilent.SA.PhysicalLicenseInterfaces;

    public class MultiPackPhysicalLicenseBase : PhysicalLicenseBaseEx
    {
        private int m_numSlots;

        public int NumSlots
        {
            get
            {
                return m_numSlots;
            }
        }

        public MultiPackPhysicalLicenseBase(ILicenseHandler licenseHandler, IPhysicalLicenseCreationInfo createInfo, string installedLicenseVersion)
            : base(licenseHandler, createInfo, installedLicenseVersion)
        {
            // A plain IPhysicalLicenseCreationInfo still builds a valid license through the base
            // class; only the slot count depends on the cast succeeding.
            MultiPackPhysicalLicenseCreationInfo mpInfo = createInfo as MultiPackPhysicalLicenseCreationInfo;
            if (mpInfo != null)
            {
                m_numSlots = mpInfo.TotalNumSlots;
            }
        }
    }
}
