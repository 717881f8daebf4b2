//--------------------------
// USINGS
//--------------------------
using System.Collections.Generic;

namespace Agilent.SA.LogicalLicenses
{
    //--------------------------
    // CLASS DEFINITION
    //--------------------------
    /// <summary>
    /// Represents a set of criteria to compare IPhysicalLicenseInfo objects against.
    /// </summary>
    public class PhysLicEnhancementLevelCriteria : PhysLicenseMatchCriteria
    {
        /// <summary>
        /// The integer value of the license for matching. A match means the license satifies the match criteria.
        /// </summary>
        /// <remarks>A "match" with this member means the license value is at least this member.</remarks>
        public int EnhancementLevel { get; private set; }

        #region Constructors
        /// <summary>Constructor (from strings)</summary>
        public PhysLicEnhancementLevelCriteria(IEnumerable<string> prefixList, IEnumerable<string> baseIdList, IEnumerable<string> generationList, IEnumerable<string> tierList, IEnumerable<string> optionList, int enhancementLevel)
            : base(prefixList, baseIdList, generationList, tierList, optionList)
        {
            // Minimum level: a license matches when its enhancement level is equal to or greater
            // than this value, so a higher license also unlocks lower-level features.
            EnhancementLevel = enhancementLevel;
        }

        /// <summary>Constructor (from strings)</summary>
        /// <remarks>Prefix is omitted - default is 'SA' prefix or 'A' prefix depending upon the controlling entity (license request target).</remarks>
        public PhysLicEnhancementLevelCriteria(IEnumerable<string> baseIdList, int enhancementLevel)
            : this(null, baseIdList, PhysicalLicenseInterfaces.PhysLicNamingConventions.StandardBaseGenerationList, null, null, enhancementLevel)
        {

        }

        /// <summary>Constructor (from strings)</summary>
        /// <remarks>Prefix is omitted - default is 'SA' prefix or 'A' prefix depending upon the controlling entity (license request target).</remarks>
        public PhysLicEnhancementLevelCriteria(string baseId, int enhancementLevel)
            : this(null, new string[] { baseId }, PhysicalLicenseInterfaces.PhysLicNamingConventions.StandardBaseGenerationList, null, null, enhancementLevel)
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
            // Base criteria must match before the level is tested, so a high-level license of
            // another product never counts.
            if (!base.IsMatch(physicalLicenseInfo))
            {
                return false;
            }
            // For example, a criterion of 2 accepts licenses at level 2 or 3 and rejects level 1.
            if (physicalLicenseInfo.EnhancementLevel < EnhancementLevel)
            {
                return false;
            }
            return true;
        }

        /// <summary>Returns a string representation</summary>
        public override string ToString()
        {
            // MEL is the enhancement level shown in trace output.
            return base.ToString() + string.Format(", MEL={0}", EnhancementLevel);
        }
        #endregion
    }
}
