/*
 * Declares a simple hardware license with option TVT and name TvTrigger.
 */
namespace Agilent.SA.LogicalLicenses
{
	public class TvTrigger : SimpleHwLogicalLicense
	{
		public TvTrigger()
			: base("TVT", "TvTrigger")
		{
		}
	}
}
