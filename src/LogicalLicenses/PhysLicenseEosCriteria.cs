//--------------------------
// USINGS
//--------------------------
using System;
using System.Collections.Generic;

namespace Agilent.SA.LogicalLicenses
{
    //--------------------------
    // CLASS DEFINITION
    //--------------------------
    /// <summary>
    /// Represents a set of criteria to compare IPhysicalLicenseInfo objects against.
    /// </summary>
    public class PhysLicenseEosCriteria : PhysLicenseMatchCriteria
    {
        /// <summary>
        /// Lower bound on the key's version date; a key dated exactly on this day still matches,
        /// only strictly earlier dates fail.
        /// </summary>
        DateTime _minVersion;

        /// <summary>
        /// Default tier list (single tier "0").
        /// </summary>
        private static readonly string[] SingleTierList = { "0" };

        #region Constructors
        /// <summary>Constructor (from strings)</summary>
        public PhysLicenseEosCriteria(IEnumerable<string> prefixList, IEnumerable<string> baseIdList, IEnumerable<string> generationList, IEnumerable<string> tierList, IEnumerable<string> optionList, DateTime minVersion) : base(prefixList, baseIdList, generationList, tierList, optionList)
        {
            _minVersion = minVersion;
        }

        /// <summary>Constructor (from strings)</summary>
        /// <remarks>Prefix is omitted - default is 'SA' prefix or 'A' prefix depending upon the controlling entity (license request target).</remarks>
        public PhysLicenseEosCriteria(IEnumerable<string> baseIdList, DateTime minVersion, IEnumerable<string> generationList = null, IEnumerable<string> tierList = null)
            : this(null, baseIdList, generationList ?? PhysicalLicenseInterfaces.PhysLicNamingConventions.UsesEndOfSupportGenerationList, tierList ?? SingleTierList, null, minVersion)
        {

        }

        /// <summary>Constructor (from strings)</summary>
        /// <remarks>Prefix is omitted - default is 'SA' prefix or 'A' prefix depending upon the controlling entity (license request target).</remarks>
        public PhysLicenseEosCriteria(string baseId, DateTime minVersion, IEnumerable<string> generationList = null, IEnumerable<string> tierList = null)
            : this(null, new string[] { baseId }, generationList ?? PhysicalLicenseInterfaces.PhysLicNamingConventions.UsesEndOfSupportGenerationList, tierList ?? SingleTierList, null, minVersion)
        {
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Evaluates whether a physical license info matches these match criteria.
        /// </summary>
        /// <param name="physicalLicenseInfo">License to examine.</param>
        /// <returns>True, if match; false otherwise.</returns>
        public override bool IsMatch(PhysicalLicenseInterfaces.IPhysicalLicenseInfo physicalLicenseInfo)
        {
            // Product, generation, tier and option are checked first, so the date test only runs
            // on keys that already fit those lists.
            if (!base.IsMatch(physicalLicenseInfo))
            {
                return false;
            }
            // Compares the key's version as a date; for example, a key versioned 2023.0615 fails a
            // minimum of 2023.0701 but passes 2023.0615 itself.
            if (physicalLicenseInfo.Key.VersionAsDate < _minVersion)
            {
                return false;
            }
            return true;
        }

        /// <summary>Returns a string representation</summary>
        public override string ToString()
        {
            // The date is shown in the same yyyy.MMdd form as key versions, so trace output can be
            // compared with installed keys by eye.
            return base.ToString() + string.Format(", MinVersion={0}",_minVersion.ToString("yyyy.MMdd"));
        }
        #endregion
    }    
}
