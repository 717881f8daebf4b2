using System;

namespace Agilent.SA.PhysicalLicenseInterfaces
{
    /// <summary>
    /// The hardware a license lets its application use, named by the HW-access code of the
    /// feature (see PhysLicNamingConventions.GetHwAccessAllowed). Licenses add up: a logical
    /// license allows the union of the flags of its available physical licenses.
    /// </summary>
    [Flags]
    public enum HwAccessAllowedType
    {
        /// <summary>No hardware access; also a code the model does not use.</summary>
        None = 0,

        /// <summary>The feature names no HW-access code (its template does not use one).</summary>
        Unknown = 0x1,

        /// <summary>Code "EM": the application runs embedded in the instrument and uses its own hardware.</summary>
        Embedded = 0x2,

        /// <summary>Code "H": the application runs on a host PC and uses hardware connected to it; a host id may follow the code.</summary>
        Host = 0x4,
    }
}
