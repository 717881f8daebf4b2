using Agilent.SA.PhysicalLicenseInterfaces;

namespace Agilent.SA.PhysicalLicenses
{
	//===============================================================================
	//  Description:
	//  A physical license version of the application license identifier - but for the app DemoBundles
	//  Its ID is fixed and different then the others, so I can test against it specifically
	//
	//  History:
	//===============================================================================
	public class PhysicalLicenseDemoBundleIdentifier : PhysicalLicenseAppIdentifier
    {
        #region Constructor
        /// <summary>
        /// A demo bundle is an application license in the DemoBundle special group, so its group id
        /// is "DemoBundle" whatever its ID.
        /// </summary>
        public PhysicalLicenseDemoBundleIdentifier(string id, string baseId,
            string prefix, string generation, string tier,
            bool usesPrefix, bool prefixIsDynamic,
            bool usesGeneration, bool usesTier, bool usesStandardOptions) :
            base(id, baseId, prefix, generation, tier, usesPrefix, prefixIsDynamic, usesGeneration, usesTier, usesStandardOptions, LicenseSpecialGroupEnum.DemoBundle)
        {
        }
        #endregion // Constructor
        /// <summary>
        /// Demo bundles always report as support-contract capable, whatever their generation.
        /// </summary>
        public override bool IsSupportContractCapable
        {
                                    get
                                    {
                                      return true;
                                    }
        }
	}
}
