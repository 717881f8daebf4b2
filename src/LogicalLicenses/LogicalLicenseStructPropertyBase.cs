using System;

using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;

namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// A generic typed logical license property, using real values which must be a struct.
    /// 
    /// Examples: bool, int, float, double, Enums
    /// 
    /// This is a base class for more specific flavors of the property, and it provides 
    /// basic functionality such as getting/setting the values of the property, from
    /// physical license keys belonging to a specific logical license, etc. 
    /// 
    /// Most derived classes will not need to override any of these methods.
    /// </summary>
    public abstract class LogicalLicenseStructPropertyBase<T> : LogicalLicensePropertyBase<T> where T : struct, IComparable
    {
        protected T _value;

        public LogicalLicenseStructPropertyBase(string logLicName, T defaultValue=default(T))
            : base(logLicName, defaultValue)
        {
        }

        #region ILogicalLicenseProperty<T> Implementation

        public override bool IsDefaultValue
        {
            get
            {
                return Value.CompareTo(DefaultValue) == 0;
            }
        }
        #endregion

        #region LogicalLicensePropertyBase<T> Implementation
        protected override void ResetValue()
        {
            Value = DefaultValue;
        }
        protected override void SetValue(T value)
        {
            Value = value;
        }

        public override T Value
        {
            get { return _value; }
            protected set { _value = value; }
        }

        /// <summary>
        /// Values only grow; the largest value across all keys is kept. Example: keys giving 2, 5
        /// and 3 leave 5.
        /// </summary>
        protected override bool UpdateValue(T other)
        {
            if (other.CompareTo(_value) > 0)
            {
                _value = other;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Add the most common implementation of comparing structs, just compare the values
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public override int CompareTo(ILogicalLicenseProperty<T> other)
        {
            return Value.CompareTo(other.Value);
        }

        /// <summary>
        /// Basic string representation suitable for the MVS
        /// </summary>
        public override string ToString()
        {
            return Value.ToString();
        }
        #endregion

        // No override of the value, subclasses may make an implementation
        public override T CopyValue(T value)
        {
            return value;
        }


    }
}
