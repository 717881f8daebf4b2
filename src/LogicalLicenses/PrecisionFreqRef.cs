/*
 * Declares a license whose base receives option PFR and name PrecisionFreqRef.
 */
namespace Agilent.SA.LogicalLicenses
{
    public class PrecisionFreqRef : SimpleHwLogicalLicenseNoDisplayTerm
	{
		public PrecisionFreqRef()
			: base("PFR", "PrecisionFreqRef")
		{
		}
	}
}
