// Stand-in for the licence server: it knows no installed license, so it refuses every key.
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;

namespace LicenseServer
{
    /// <summary>
    /// A licence server that refuses every key: no license is active, none can be checked out or in.
    /// </summary>
    public class RefusingLicenseServer : IPhysicalLicenseProvider
    {
        public string Name
        {
            get { return "RefusingLicenseServer"; }
        }

        public bool AllowsCheckout
        {
            get { return true; }
        }

        public PhysLicCheckoutState GetCheckoutState(PhysicalLicenseKey key)
        {
            return PhysLicCheckoutState.UnAssigned;
        }

        public bool IsActiveLicense(PhysicalLicenseKey key)
        {
            return false;
        }

        public bool TryCheckout(PhysicalLicenseKey key)
        {
            return false;
        }

        public bool TryCheckin(PhysicalLicenseKey key)
        {
            return false;
        }
    }
}
