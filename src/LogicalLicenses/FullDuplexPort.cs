using Agilent.SA.Types;

namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// Defines a capability to dedicate both available input connectors as inputs
    /// </summary>
    public class FullDuplexPort : SimpleHwLogicalLicense
    {
        /// <summary>
        /// License on option FDX under the feature name FullDuplexPort.
        /// </summary>
        public FullDuplexPort()
            : base("FDX", "FullDuplexPort")
        {
        }
    }
}
