//--------------------------
// USINGS
//--------------------------
using System.Collections.Generic;

namespace Agilent.SA.LogicalLicenses
{
    //--------------------------
    // CLASS DEFINITION
    //--------------------------
    /// <summary>"TRL"  extra match criteria, to match trial (timed) licenses vs licensed features</summary>
    public class PhysLicTrialCriteria : PhysLicenseMatchCriteria
    {
        /// <summary>TRL (trial) license match criteria.</summary>
        /// <remarks>Prefix is omitted - default is 'SA' prefix or 'A' prefix depending upon the controlling entity (license request target).</remarks>
        public PhysLicTrialCriteria(IEnumerable<string> baseIdList, string trialOption = "TRL") : base(null, baseIdList, null, null, new string[] { trialOption })
        {
        }

        /// <summary>TRL (trial) license match criteria.</summary>
        /// <remarks>Prefix is omitted - default is 'SA' prefix or 'A' prefix depending upon the controlling entity (license request target).</remarks>
        public PhysLicTrialCriteria(string baseId, IEnumerable<string> generationList = null, string trialOption = "TRL") : base(null, new string[] { baseId }, generationList, null, new string[] { trialOption })
        {
        }

        /// <summary>TRL (trial) license match criteria.</summary>
        /// <remarks>Prefix is omitted - default is 'SA' prefix or 'A' prefix depending upon the controlling entity (license request target).</remarks>
        public PhysLicTrialCriteria(IEnumerable<string> baseIdList, IEnumerable<string> generationList, string trialOption = "TRL") : base(null, baseIdList, generationList, null, new string[] { trialOption })
        {
        }
    }

    //--------------------------
    // CLASS DEFINITION
    //--------------------------
    /// <summary>"TRL" (plus Tier)  extra match criteria, to match trial (timed) licenses vs licensed features</summary>
    public class PhysLicTrialForTierCriteria : PhysLicenseMatchCriteria
    {
        /// <summary>TRL (trial) license match criteria.</summary>
        /// <remarks>Prefix is omitted - default is 'SA' prefix or 'A' prefix depending upon the controlling entity (license request target).</remarks>
        public PhysLicTrialForTierCriteria(string baseId, string tier, IEnumerable<string> generationList = null, string trialOption = "TRL") : base(null, new string[] { baseId }, generationList ?? PhysicalLicenseInterfaces.PhysLicNamingConventions.UsesEndOfSupportGenerationList, new string[] { tier }, new string[] { trialOption })
        {
        }

        /// <summary>TRL (trial) license match criteria.</summary>
        /// <remarks>Prefix is omitted - default is 'SA' prefix or 'A' prefix depending upon the controlling entity (license request target).</remarks>
        public PhysLicTrialForTierCriteria(IEnumerable<string> baseIdList, IEnumerable<string> tierList, IEnumerable<string> generationList = null, string trialOption = "TRL") : base(null, baseIdList, generationList ?? PhysicalLicenseInterfaces.PhysLicNamingConventions.UsesEndOfSupportGenerationList, tierList, new string[] { trialOption })
        {
        }
    }
}
