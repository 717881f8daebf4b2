using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;

namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// A double logical license property, using real values which must be a struct.
    /// 
    /// Examples: maximum frequency
    /// 
    /// This implements LogicalLicensePropertyBase, please see this type for more details.
    /// 
    /// The design here is that is functions 0->n->0 as its value oscillates, where n is
    /// the maximum value of the license key attribute
    /// </summary>
    public abstract class LogicalLicenseDoubleProperty : LogicalLicenseStructPropertyBase<double>
    {
        /// <summary>
        /// Values only rise through UpdateValue, so the largest key value wins.
        /// </summary>
        public LogicalLicenseDoubleProperty(string logLicName, double defaultValue = 0.0)
            : base(logLicName, defaultValue)
        {
        }
    }
}
