using System;

namespace Agilent.SA.LogicalLicenseInterfaces
{
    /// <summary>
    /// The parts of a flags license state that do not depend on the flags type.
    /// </summary>
    public interface IBaseLicenseState
    {
        /// <summary>
        /// Clears every flag.
        /// </summary>
        void Initialize();

        /// <summary>
        /// True when no flag is licensed.
        /// </summary>
        bool IsNoneType();
    }

    /// <summary>
    /// A license state held as a set of flags of TEnum.
    /// </summary>
    /// <typeparam name="TEnum">The flags enum.</typeparam>
    public interface ILicenseState<TEnum>
        where TEnum : struct, IComparable, IFormattable, IConvertible
    {
        /// <summary>
        /// The value with no flag licensed.
        /// </summary>
        TEnum NoneValue { get; }

        /// <summary>
        /// Clears the given flags.
        /// </summary>
        void ClearLicense(TEnum licenseFlag);

        /// <summary>
        /// True when all the given flags are licensed.
        /// </summary>
        bool IsLicensed(TEnum licenseFlag);

        /// <summary>
        /// Sets the given flags.
        /// </summary>
        void SetLicense(TEnum licenseFlag);
    }
}
