using System;
using System.Collections.Generic;
using System.Diagnostics;

using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.Utils;

namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// Base for a generic typed logical license property, implements the basic requirements
    /// and defers the type-specific parts to the subclass.
    /// 
    /// This is a base class for more specific flavors of the property, and it provides 
    /// basic functionality such as getting/setting the values of the property, from
    /// physical license keys belonging to a specific logical license, etc.
    /// 
    /// Implementors must:
    ///     - Implement the abstract methods
    ///     - Provide an appropriate comparison for the type (e.g. in the abstract property convenience
    ///       classes such as BoolProperty, IntProperty, FloatProperty, DoubleProperty and EnumProperty
    /// </summary>
    public abstract class LogicalLicensePropertyBase<T> : ILogicalLicenseProperty<T> where T : IComparable
    {
        /// <summary>
        /// A property holds one logical value, built up from the values of the physical license
        /// keys, with each key's value cached on first lookup.
        /// </summary>
        bool _validType;
        ILicenseHandler _licenseHandler;
        Object _stateLock = new Object();
        T _defaultValue;

        /// <summary>
        /// The value for a key is worked out once and then cached; a later change to that key's
        /// attributes is not re-read.
        /// </summary>
        SortedDictionary<PhysicalLicenseKey, T> _phyLicValueTable = new SortedDictionary<PhysicalLicenseKey, T>();

        public LogicalLicensePropertyBase(string logLicName, T defaultValue)
        {
            _defaultValue = defaultValue;
            LogicalLicenseName = logLicName;
            DebugName = string.Format("{0}.Property", logLicName);
            Value = this.CopyValue(_defaultValue);
        }

        #region ILogicalLicensePropertyBase implementation

        public string LogicalLicenseName { get; private set; }
        
        public string DebugName { get; protected set; }

        public T GetValue(PhysicalLicenseKey licenseKey)
        {
            // This can happen if the license key is explicitly set to null somewhere to clear the value
            if (licenseKey == null)
            {
                return this.DefaultValue;
            }

            if (LicenseHandler == null)
            {
                return this.DefaultValue;
            }

            lock(_stateLock)
            {
                if (!_phyLicValueTable.ContainsKey(licenseKey))
                {
                    T value = DetermineLicenseKeyValue(licenseKey);
                    _phyLicValueTable.Add(licenseKey, value);
                    if (LogicalLicenseBase.DebugSwitch.TraceInfo)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format("License/Value table [{0}] = {1}", licenseKey.ToString(), value.ToString()), DebugCategory);
                    }
                }

                // Callers receive a copy so they cannot change the cached entry.
                return this.CopyValue(_phyLicValueTable[licenseKey]);
            }
        }

 
        #endregion

        #region ILogicalLicenseProperty<T> Implementation
        public T DefaultValue
        { get { return _defaultValue; } }

        #endregion


        #region  ILogicalLicensePropertyBase Implementation
        public virtual T CopyValue()
        {
            return this.CopyValue(Value);
        }

        public virtual bool IsDefaultValue
        {
            get
            {
                if (DefaultValue == null && Value == null) return true;
                if (DefaultValue == null) return false;
                if (Value == null) return false;
                return Value.CompareTo(DefaultValue) == 0;
            }
        }
 
        public object ValueAsObject
        { get { return Value; } }

        public object GetValueAsObject(PhysicalLicenseKey licenseKey)
        { return GetValue(licenseKey); }

        public System.Type ValueType
        { get { return typeof(T); } }

        /// <summary>
        /// Default implementation checks the right things
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public virtual int CompareTo(ILogicalLicenseProperty<T> other)
        {
            if (other == null) return 1;
            if (Value == null && other.Value == null) return 0;
            if (Value == null) return -1;
            if (other.Value == null) return 1;
            return Value.CompareTo(other.Value);
        }

		/// <summary>
		/// Required for IComparable one properties used with generics
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public int CompareTo(ILogicalLicensePropertyBase other)
		{
			if (other == null) return 1;
            // Properties of unrelated types are ordered by type name so mixed collections still
            // sort consistently.
            if (!ValueType.IsAssignableFrom(other.ValueType))
            {
                return ValueType.FullName.CompareTo(other.ValueType.FullName);
            }

			T otherValue = CastOtherValueToType(other);
			return Value.CompareTo(otherValue);
		}
        #endregion

        #region ILogicalLicensePropertyBase Implementations OVERRIDES
        public void Reset()
        {
            ResetValue();
            if (LogicalLicenseBase.DebugSwitch.TraceVerbose)
            {
                string valueText = Value == null ? "<null>" : Value.ToString();
                Trace.WriteLine(string.Format("Reset to Value={0}", valueText), DebugCategory);
            }
        }
        public virtual bool Update(ILogicalLicensePropertyBase other)
        {
            if (other.ValueType != ValueType) return false;
            T otherValue = CastOtherValueToType(other);
            return UpdateValue(otherValue);
        }

        public bool Update(ILogicalLicenseProperty<T> other)
        {
            return UpdateValue(other.Value);
        }

        public bool Update(String key, T other)
        { 
        	bool res = UpdateValue(other);
        	if (res && LogicalLicenseBase.DebugSwitch.TraceVerbose)
        	{
                System.Diagnostics.Trace.WriteLine(string.Format("Update({0}) changed Value={1}", key, this.Value.ToString()), DebugCategory);
        	}
        	return res;
        }

        #endregion

        /// <summary>
        /// Printable version of the value
        /// </summary>
        public override string ToString()
        {
            if (Value == null)
            {
                return "<null>";
            }
            return Value.ToString();
        }

        #region ILogicalLicenseProperty<T> Implementations
        // Abstracts
        public abstract T CopyValue(T value);
        public abstract T Value { get; protected set; }

        #endregion


        #region Internal methods
        // To provide the specific reset implementation
        protected abstract void ResetValue();
        /// <summary>
        /// To return the updated value for a physical license key entry.
        /// </summary>
        /// <param name="licenseKey"></param>
        /// <returns></returns>
        protected abstract T DetermineLicenseKeyValue(PhysicalLicenseKey licenseKey);

        /// <summary>
        /// To provide the specific value update implementation
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected abstract bool UpdateValue(T other);

        protected string DebugCategory
        { 
            get { return string.Format("{0}[{1}]", LogicalLicenseBase.DebugSwitch.DisplayName, DebugName); }
        }


        protected ILicenseHandler LicenseHandler
        {
            get
            {
                if (_licenseHandler == null)
                {
                    _licenseHandler = LicenseHandlerHelper.GetLicenseHandler();
                }
                return _licenseHandler;
            }
        }

        /// <summary>
        /// Reset and then update, so the value can go down as well as up; UpdateValue alone only
        /// raises it.
        /// </summary>
        protected virtual void SetValue(T value)
        {
            this.Reset();
            UpdateValue(value);
        }

        /// <summary>
        /// Helper method to ensure that whatever comes in will normalize to this type.	
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        protected T CastOtherValueToType(ILogicalLicensePropertyBase other)
        {
            // Starts from a copy of the default so an unrelated type or a failed cast gives the
            // default.
            T res = this.CopyValue(DefaultValue);
            if (!ValueType.IsAssignableFrom(other.ValueType))
            {
                return res;
            }

            try
            {
                res = (T)other.ValueAsObject;
            }
            catch (Exception)
            {
                // Ignore for a default return 
            }

            return res;
        }

        #endregion
    }
}
