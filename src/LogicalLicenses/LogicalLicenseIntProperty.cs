using System;

using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;

namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// A int logical license property, using real values which must be a struct.
    /// 
    /// Examples: count licensed channels; count licensed harmonic mixing ranges
    /// 
    /// This implements LogicalLicensePropertyBase, please see this type for more details.
    /// 
    /// The design here is that is functions 0->n->0 as its value oscillates, where n is
    /// the maximum value of the license key attribute
    /// </summary>
    public abstract class LogicalLicenseIntProperty : LogicalLicenseStructPropertyBase<Int32>
    {
        /// <summary>
        /// The default of 0 makes the value the largest count found across keys, or 0 with none.
        /// </summary>
        public LogicalLicenseIntProperty(string logLicName, Int32 defaultValue = 0)
            : base(logLicName, defaultValue)
        {
        }
    }
}
