using System;

using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.Utils;

namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// A enum logical license property, using real values which must be a struct.
    /// 
    /// Examples: calibration support?, bandwidth-extension?, SEM version?
    /// 
    /// This implements LogicalLicensePropertyBase, please see this type for more details.
    /// 
    /// This is a base type only, 
    /// </summary>
    public abstract class LogicalLicenseEnumProperty<TEnum> : LogicalLicenseStructPropertyBase<TEnum> 
        where TEnum : struct, IComparable, IFormattable, IConvertible
    {
        public LogicalLicenseEnumProperty(string logLicName, TEnum defaultValue=default(TEnum))
            : base(logLicName, defaultValue)
        {
            // The generic constraints also accept non-enum structs, so the enum check is done at
            // runtime, and only by a debug assert.
            AssertUtil.DebugAssert(this.GetType().Name, ValueType.IsEnum, string.Format("{0} must be an Enum!", ValueType.Name));
        }
    }
}
