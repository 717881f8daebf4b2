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
    /// "Major" (plus Tier)  extra match criteria, to match major EOS tiered licenses vs licensed features
    /// <remarks>With major tiered licenses, we can't just use tier alone, since weifferent major tiers can have the same minor tier alues. So we have to apply the major (old EOS style) expectations, which are the pre-EOS genertion ID's and no prefix.</remarks>
    /// </summary>
    public class PhysLicMajorTierCriteria : PhysLicenseMatchCriteria
    {
        /// <summary>
        /// Specify complete physical license match criteria (any parameter can have multiple values).
        /// </summary>
        /// <param name="prefixList">Product prefix (e.g. SA).</param>
        /// <param name="baseIdList">Base ID (e.g. N9030B).</param>
        /// <param name="generationList">Generation (e.g. R).</param>
        /// <param name="tierList">Tier (e.g. 501).</param>
        public PhysLicMajorTierCriteria(IEnumerable<string> prefixList, IEnumerable<string> baseIdList, IEnumerable<string> generationList, IEnumerable<string> tierList) : base(prefixList, baseIdList, generationList, tierList, null)
        {
        }

        /// <summary>
        /// Specifies physical license matching by BaseId and Tier, using default generation "R".
        /// </summary>
        /// <remarks>Prefix is omitted - default is 'SA' prefix or 'A' prefix depending upon the controlling entity (license request target).</remarks>
        public PhysLicMajorTierCriteria(IEnumerable<string> baseIdList, string tier, IEnumerable<string> generationList = null) : base(null, baseIdList, generationList ?? PhysicalLicenseInterfaces.PhysLicNamingConventions.PreEndOfSupportGenerationList, new string[] { tier }, null)
        {
        }
        
        /// <summary>Constructor (from strings), generation defaults to "R".</summary>
        /// <remarks>Prefix is omitted - default is 'SA' prefix or 'A' prefix depending upon the controlling entity (license request target).</remarks>
        public PhysLicMajorTierCriteria(string baseId, string tier, IEnumerable<string> generationList = null) : base(null, new string[] { baseId }, generationList ?? PhysicalLicenseInterfaces.PhysLicNamingConventions.PreEndOfSupportGenerationList, new string[] { tier }, null)
        {
        }
    }
}
