//--------------------------
// USINGS
//--------------------------
using System.Collections.Generic;

namespace Agilent.SA.LogicalLicenses
{
    //--------------------------
    // CLASS DEFINITION
    //--------------------------
    /// <summary>"BETA"  extra match criteria, to match BETA (beta preview) licenasa vs licensed features</summary>
    public class PhysLicBetaCriteria : PhysLicenseMatchCriteria
    {
        /// <summary>Beta preview license match criteria.</summary>
        /// <remarks>Prefix is omitted - default is 'SA' prefix or 'A' prefix depending upon the controlling entity (license request target).</remarks>
        public PhysLicBetaCriteria(IEnumerable<string> baseIdList, string betaOption="BETA") : base(null, baseIdList, null, null, new string[] { betaOption })
        {
        }

        /// <summary>Beta preview license match criteria.</summary>
        /// <remarks>Prefix is omitted - default is 'SA' prefix or 'A' prefix depending upon the controlling entity (license request target).</remarks>
        public PhysLicBetaCriteria(string baseId, IEnumerable<string> generationList = null, string betaOption = "BETA") : base(null, new string[] { baseId }, generationList, null, new string[] { betaOption })
        {
        }

        /// <summary>Beta preview license match criteria.</summary>
        /// <remarks>Prefix is omitted - default is 'SA' prefix or 'A' prefix depending upon the controlling entity (license request target).</remarks>
        public PhysLicBetaCriteria(IEnumerable<string> baseIdList, IEnumerable<string> generationList, string betaOption = "BETA") : base(null, baseIdList, generationList, null, new string[] { betaOption })
        {
        }
    }

    //--------------------------
    // CLASS DEFINITION
    //--------------------------
    /// <summary>"BETA" (plus Tier)  extra match criteria, to match BETA (beta preview) licenasa vs licensed features</summary>
    public class PhysLicBetaForTierCriteria : PhysLicenseMatchCriteria
    {
        /// <summary>Beta preview license match criteria.</summary>
        /// <remarks>Prefix is omitted - default is 'SA' prefix or 'A' prefix depending upon the controlling entity (license request target).</remarks>
        public PhysLicBetaForTierCriteria(string baseId, string tier, IEnumerable<string> generationList = null, string betaOption = "BETA") : base(null, new string[] { baseId }, generationList ?? PhysicalLicenseInterfaces.PhysLicNamingConventions.UsesEndOfSupportGenerationList, new string[] { tier }, new string[] { betaOption })
        {
        }

        /// <summary>Beta preview license match criteria.</summary>
        /// <remarks>Prefix is omitted - default is 'SA' prefix or 'A' prefix depending upon the controlling entity (license request target).</remarks>
        public PhysLicBetaForTierCriteria(IEnumerable<string> baseIdList, IEnumerable<string> tierList, IEnumerable<string> generationList = null, string betaOption = "BETA") : base(null, baseIdList, generationList ?? PhysicalLicenseInterfaces.PhysLicNamingConventions.UsesEndOfSupportGenerationList, tierList, new string[] { betaOption })
        {
        }
    }
}
