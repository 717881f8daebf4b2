/*
 * Hardware option identifier reported as software that uses standard options and a fixed tier of
 * "1". It is always support-contract capable. Its group id is still the option unless a special
 * group is passed in.
 */
using Agilent.SA.PhysicalLicenseInterfaces;

namespace Agilent.SA.PhysicalLicenses
{
    //===============================================================================
    //  Description:
    //  An Physical License version of a Hardware Option license identifier
    //  THis one uses standard option; like B=R, 200=
    //
    //  History:
    //===============================================================================
    public class PhysicalLicenseSoftHwOptIdentifier : PhysicalLicenseHwOptIdentifier
    {
        #region Constructor
        public PhysicalLicenseSoftHwOptIdentifier(string id, string baseId, string option, LicenseSpecialGroupEnum optionGroup = LicenseSpecialGroupEnum.None) :
            base(id, baseId, option, optionGroup)
        {
        }
        #endregion // Constructor

        #region Public Methods
        public override bool UsesStandardOptions
        {
            get
            {
                return true;
            }
        }
        public override string Tier
        {
            get
            {
                // The tier is always "1", and Summary prints it because UsesTier is true.
                return "1";
            }

        }
        public override bool UsesTier
        {
            get
            {
                return true;
            }

        }
        public override bool IsSoftwareLicense
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Forced true; the base rule would give false here because UsesGeneration stays false.
        /// </summary>
        public override bool IsSupportContractCapable
        {
            get
            {
                return true;
            }
        }
        #endregion // Public Methods
    }
}
