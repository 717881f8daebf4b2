/*
 * Declares a simple hardware license with option HP2 and name PreCrusherLO.
 */
namespace Agilent.SA.LogicalLicenses
{
	public class PreCrusherLO : SimpleHwLogicalLicense
	{
		public PreCrusherLO()
			: base("HP2", "PreCrusherLO")
		{
		}
	}
}
