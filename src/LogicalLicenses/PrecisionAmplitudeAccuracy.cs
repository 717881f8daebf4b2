/*
 * Passes option code PAA and feature name PrecisionAmplitudeAccuracy to its hardware logical
 * license base class.
 */
using Agilent.SA.Types;

namespace Agilent.SA.LogicalLicenses
{
    public class PrecisionAmplitudeAccuracy : SimpleHwLogicalLicenseNoDisplayTerm
    {             
        public PrecisionAmplitudeAccuracy() : base("PAA", "PrecisionAmplitudeAccuracy") 
        {
        }
    }
}
