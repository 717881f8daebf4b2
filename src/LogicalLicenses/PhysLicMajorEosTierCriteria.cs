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
    /// "Major" (plus Tier)  extra match criteria, to match major EOL tiered licenses vs licensed features
    /// <remarks>With major tiered licenses, we can't just use tier alone, since weifferent major tiers can have the same minor tier alues. So we have to apply the major (old EOL style) expectations, which are the EOL genertion ID's and no prefix.</remarks>
    /// </summary>
    public class PhysLicMajorEosTierCriteria : PhysLicenseMatchCriteria
    {
        /// <summary>
        /// Whether to match on Trial or Beta status if a license for a feature is present. If this is true then a license for the feature will match criteria with Trial and Beta and regular license, if false then the license for the feature with Trial or Beta listed in a file will not match. Will only match the license with Trial or Beta in its file name.
        /// <remarks>Default is false</remarks>
        /// </summary>
        public bool MatchOnTrialBeta { get; private set; }

        /// <summary>
        /// Specify complete physical license match criteria (any parameter can have multiple values).
        /// </summary>
        /// <param name="prefixList">Product prefix (e.g. SA).</param>
        /// <param name="baseIdList">Base ID (e.g. N9030B).</param>
        /// <param name="generationList">Generation (e.g. R).</param>
        /// <param name="tierList">Tier (e.g. 501).</param>
        /// <param name="matchOnTrialBeta">Whether to match on Trial or Beta status</param>
        public PhysLicMajorEosTierCriteria(IEnumerable<string> prefixList, IEnumerable<string> baseIdList, IEnumerable<string> generationList, IEnumerable<string> tierList, bool matchOnTrialBeta=false) : base(prefixList, baseIdList, generationList, tierList, null)
        {
            // Defaults to false, so trial and beta keys are rejected unless the caller asks for
            // them.
            MatchOnTrialBeta = matchOnTrialBeta;
        }

        /// <summary>
        /// Specifies physical license matching by BaseId and Tier, using defalt generation "EOL".
        /// </summary>
        /// <remarks>Prefix is omitted - default is 'SA' prefix or 'A' prefix depending upon the controlling entity (license request target).</remarks>
        /// <param name="matchOnTrialBeta">Whether to match on Trial or Beta status</param>
        public PhysLicMajorEosTierCriteria(IEnumerable<string> baseIdList, string tier, IEnumerable<string> generationList = null, bool matchOnTrialBeta = false) : base(null, baseIdList, generationList ?? PhysicalLicenseInterfaces.PhysLicNamingConventions.UsesEndOfSupportGenerationList, new string[] { tier }, null)
        {
            MatchOnTrialBeta = matchOnTrialBeta;
        }

        /// <summary>Constructor (from strings), generation defaults to "EOL".</summary>
        /// <remarks>Prefix is omitted - default is 'SA' prefix or 'A' prefix depending upon the controlling entity (license request target).</remarks>
        /// <param name="matchOnTrialBeta">Whether to match on Trial or Beta status</param>
        public PhysLicMajorEosTierCriteria(string baseId, string tier, IEnumerable<string> generationList = null, bool matchOnTrialBeta = false) : base(null, new string[] { baseId }, generationList ?? PhysicalLicenseInterfaces.PhysLicNamingConventions.UsesEndOfSupportGenerationList, new string[] { tier }, null)
        {
            MatchOnTrialBeta = matchOnTrialBeta;
        }

        #region Public methods

        /// <summary>
        /// Evaluates whether a physical license info matches these match criteria.
        /// </summary>
        /// <param name="physicalLicenseInfo">License to examine.</param>
        /// <returns>True, if match; false otherwise.</returns>
        public override bool IsMatch(PhysicalLicenseInterfaces.IPhysicalLicenseInfo physicalLicenseInfo)
        {
            // Base product, generation and tier tests come first; only keys passing them reach the
            // option check below.
            if (!base.IsMatch(physicalLicenseInfo))
            {
                return false;
            }
            // Only the option text decides trial or beta status here; a key without an option is
            // treated as a purchased license.
            var featureData = physicalLicenseInfo.FeatureData;
            // Options other than BETA and TRL fall through and match, since only those two are
            // gated by MatchOnTrialBeta.
            if (featureData.UsesOption)
            {
                // if physicalLicenseInfo does or does not match criteria with Trial or Beta option match on MatchOnTrialBeta
                if (featureData.Option == "BETA")
                {
                    // the physicalLicenseInfo has Beta as its option
                    // match if MatchOnTrialBeta is true
                    return MatchOnTrialBeta;
                }
                else if (featureData.Option == "TRL")
                {
                    // the physicalLicenseInfo has Trial as its option
                    // match if MatchOnTrialBeta is true
                    return MatchOnTrialBeta;
                }
            }
            // the physicalLicenseInfo has no option therefore match always, since the
            // physicalLicenseInfo is a regular license that the user has purchased
            // even if MatchOnTrialBeta is false still match the regular license
            return true;
        }
        #endregion
    }
}
