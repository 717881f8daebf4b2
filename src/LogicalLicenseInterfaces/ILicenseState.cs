using System;

namespace Agilent.SA.LogicalLicenseInterfaces
{
    /// <summary>
    /// The parts of a flags license state that do not depend on the flags type.
    /// </summary>
    public interface IBaseLicenseState
    {
    }

    /// <summary>
    /// A license state held as a set of flags of TEnum.
    /// </summary>
    /// <typeparam name="TEnum">The flags enum.</typeparam>
    public interface ILicenseState<TEnum>
        where TEnum : struct, IComparable, IFormattable, IConvertible
    {
    }
}
