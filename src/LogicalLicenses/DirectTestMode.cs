/*
 * Defines the DirectTestMode logical license by passing "DTM" and the name "DirectTestMode" to the
 * SimpleHwLogicalLicense constructor.
 */
using System.Runtime.CompilerServices;
using Agilent.SA.Utils;
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LicenseHandlerInterfaces;

namespace Agilent.SA.LogicalLicenses
{
    public class DirectTestMode : SimpleHwLogicalLicense
    {
        public DirectTestMode() :
            base( "DTM", "DirectTestMode" )
        {
        }
    }
}
