using Agilent.SA.Types;

namespace Agilent.SA.LogicalLicenses
{              
    /// <summary>
    /// Defines Dual DIF Capability
    /// </summary>
    public class DualDifDisplay : SimpleHwLogicalLicense
    {       
        /// <summary>
        /// License on option DUA under the feature name DualDifDisplay.
        /// </summary>
        public DualDifDisplay() : base("DUA", "DualDifDisplay")
        {
        }
    }
}
