using System;

using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;

namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// A null property, just distinguishes between boring and null properties.
    /// 
    /// Anything which is set (meaning that it doesn't return 0) is greater than the default (doesn't do anything).
    /// </summary>
    public class LogicalLicenseNoProperty : LogicalLicenseStructPropertyBase<Int32>
    {
        /// <summary>
        /// Value is always 0, so this property always equals its default and never updates.
        /// </summary>
        public LogicalLicenseNoProperty(String logLicName) : base(logLicName, 0)
        {
        }

        #region LogicalLicenseStructPropertyBase<int> Implementation
        public override int Value
        {
            get { return 0; }
            // The assignment only changes the setter parameter; the stored value stays 0.
            protected set { value = 0; }
        }

        protected override void ResetValue()
        {
            // Do Nothing
        }

        protected override bool UpdateValue(int other)
        {
            // Not that you would...
            return false;
        }

        /// <summary>
        /// Printable version for the license manager
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "None";
        }
		#endregion

		#region LogicalLicensePropertyBase<int> Implementation

		protected override Int32 DetermineLicenseKeyValue(PhysicalLicenseKey licenseKey)
		{
			// Property does nothing, always return zero for anything
            return 0;
		}
		#endregion
	}
}
