using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;

namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// A bool logical license property, using real values which must be a struct.
    /// 
    /// Examples of what this represents, a boolean keycode; a count of keycodes; etc.
    /// 
    /// This implements LogicalLicensePropertyBase, please see this type for more details.
    /// 
    /// The design here is that is functions FALSE->TRUE->FALSE as its value oscillates, so, if no
    /// keys are found with the proper attribute, it's value is false;
    /// </summary>
    public abstract class LogicalLicenseBoolProperty : LogicalLicenseStructPropertyBase<bool>
    {
        public LogicalLicenseBoolProperty(string logLicName, bool defaultValue = false)
            : base(logLicName, defaultValue)
        {
        }

        /// <summary>
        /// Go from false->true if a specific physical license key indicates true.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        protected override bool UpdateValue(bool other)
        {
            // Once true, only a Reset or SetValue returns it to false.
            if (!Value && other)
            {
                Value = true;
                return true;
            }
            return false;
        }
    }
}
