/*
 * Declares a license whose base receives option WXYZ and name PhaseNoiseCompensation.
 */
namespace Agilent.SA.LogicalLicenses
{
	public class PhaseNoiseCompensation : SimpleHwLogicalLicenseNoDisplayTerm
	{
		public PhaseNoiseCompensation()
			: base("WXYZ", "PhaseNoiseCompensation")
		{
		}
	}
}
