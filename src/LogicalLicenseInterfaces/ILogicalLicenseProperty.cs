using System;
using Agilent.SA.LicenseCommonInterfaces;

namespace Agilent.SA.LogicalLicenseInterfaces
{
    /// <summary>
    /// The value a logical license holds besides its on/off state (a bandwidth, a set of flags, ...),
    /// seen without its value type. Properties of different value types order by type name.
    /// </summary>
    public interface ILogicalLicensePropertyBase : IComparable<ILogicalLicensePropertyBase>
    {
        /// <summary>
        /// The name of the logical license that owns the property.
        /// </summary>
        string LogicalLicenseName { get; }

        /// <summary>
        /// The current value, boxed.
        /// </summary>
        object ValueAsObject { get; }

        /// <summary>
        /// The type of the value.
        /// </summary>
        Type ValueType { get; }

        /// <summary>
        /// The value the given physical license key gives, boxed.
        /// </summary>
        object GetValueAsObject(PhysicalLicenseKey licenseKey);

        /// <summary>
        /// Returns the value to its default.
        /// </summary>
        void Reset();
    }

    /// <summary>
    /// A logical license property with its value type.
    /// </summary>
    /// <typeparam name="T">Type of the value.</typeparam>
    public interface ILogicalLicenseProperty<T> : ILogicalLicensePropertyBase
    {
        /// <summary>
        /// The current value.
        /// </summary>
        T Value { get; }

        /// <summary>
        /// The value the given physical license key gives.
        /// </summary>
        T GetValue(PhysicalLicenseKey licenseKey);

        /// <summary>
        /// A copy of the current value that does not share state with the property.
        /// </summary>
        T CopyValue();

        /// <summary>
        /// Merges a value that the named key gives; true if the value changed.
        /// </summary>
        bool Update(string key, T other);
    }
}
