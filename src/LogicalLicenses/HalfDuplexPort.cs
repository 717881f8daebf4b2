using Agilent.SA.Types;

namespace Agilent.SA.LogicalLicenses
{              
    /// <summary>
    /// Defines a capability to dedicate each of the available input connectors to a discrete input
    /// </summary>
    public class HalfDuplexPort : SimpleHwLogicalLicense
    {
        /// <summary>
        /// License on option HDX under the feature name HalfDuplexPort.
        /// </summary>
        public HalfDuplexPort() : base("HDX", "HalfDuplexPort")
        {
        }
    }
}
