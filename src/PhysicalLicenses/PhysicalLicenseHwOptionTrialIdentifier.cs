/*
 * Hardware option identifier in the HwOptionTrial special group, so its group id is that enum name
 * and not the option. It also carries a generation and reports itself as a software license.
 * Because it uses a generation, Summary shows it, and a "@" value is replaced by the model
 * generation at resolve time.
 */
using Agilent.SA.PhysicalLicenseInterfaces;

namespace Agilent.SA.PhysicalLicenses
{
    //===============================================================================
    //  Description:
    //  An Physical License version of a Hardware Option Trial license - which is
    //  sadly treated as a software option, even though it relies on hardware

    //
    //  History:
    //===============================================================================
    public class PhysicalLicenseHwOptionTrialIdentifier : PhysicalLicenseHwOptIdentifier
    {
        #region Private Members
        private string _generation;

        #endregion// Private Members

        #region Constructor
        public PhysicalLicenseHwOptionTrialIdentifier(string id, string baseId, string generation, string option) : base(id, baseId, option, LicenseSpecialGroupEnum.HwOptionTrial)
        {
        	// Stored as given, with no wildcard replacement; ResolveFields handles a "@" value
        	// because UsesGeneration is true.
        	this._generation = generation;
        }
        #endregion

        #region Properties
        public override bool UsesGeneration
        {
            get
            {
                return true;
            }
        }

        public override string Generation
        {
            get
            {
                return _generation;
            }
         }

        public override string HwAccessType
        {
            get
            {
                return string.Empty;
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
        /// Forced false, so the base rule that checks the generation against the end-of-support
        /// list never applies.
        /// </summary>
        public override bool IsSupportContractCapable
        {
            get
            {
                return false;
            }
        }
        #endregion //Properties
    }

}
