using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.Utils;

namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// Filter match criteria for physical licenses.
    /// </summary>
    public class PhysLicenseMatchCriteria
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="prefixList">
        /// List of prefixes to consider when looking for a license.
        /// Null list means no preference.
        /// </param>
        /// <param name="baseIdList">
        /// List of base IDs to consider when looking for a license
        /// Null list means no preference.
        /// </param>
        /// <param name="generationList">
        /// List of generations to consider when looking for a license
        /// Null list means no preference.
        /// </param>
        /// <param name="tierList">
        /// List of tiers to consider when looking for a license
        /// Null list means no preference.
        /// </param>
        /// <param name="optionList">
        /// List of options to consider when looking for a license
        /// Null list means no preference.
        /// </param>
        public PhysLicenseMatchCriteria(
            IEnumerable<string> prefixList,
            IEnumerable<string> baseIdList,
            IEnumerable<string> generationList,
            IEnumerable<string> tierList,
            IEnumerable<string> optionList)
        {
            // Each list is upper-cased, trimmed of blank and duplicate entries, and stored in a
            // set. A null or all-blank list leaves that criterion unused.
            LoadSet(prefixList, _prefixes);
            LoadSet(baseIdList, _baseIds);
            LoadSet(generationList, _generations);
            LoadSet(tierList, _tiers);
            LoadSet(optionList, _options);

            // Need at least one criterion
            AssertUtil.DebugAssert(GetType().Name + "()", 
                UsesBaseId | UsesGeneration | UsesOption | UsesPrefix | UsesTier,
                "Must specify at least one criterion to match!");
        }

        #region Implementation
        /// <summary>
        /// Does the license match the search criteria?
        /// </summary>
        /// <param name="physicalLicenseInfo"></param>
        public virtual bool IsMatch(IPhysicalLicenseInfo physicalLicenseInfo)
        {
            if (physicalLicenseInfo == null)
            {
                return false;
            }

            // Matching uses resolved feature data, so the prefix is the concrete value installed
            // on the instrument.
            IPhysLicFeatureResolvedData resolved = physicalLicenseInfo.FeatureData;
            
            // Check the prefix if requested
            if (!MatchesCriterion(UsesPrefix, _prefixes,
                resolved.UsesPrefix, resolved.Prefix))
            { 
                return false;
            }

            // Prefix matched if prefix match was requested, now examine base ID.
            if (!MatchesCriterion(UsesBaseId, _baseIds,
                true, resolved.BaseId))
            {
                return false;
            }

            // The criteria are ANDed. The first one that fails ends the check.
            if (!MatchesCriterion(UsesGeneration, _generations,
                resolved.UsesGeneration, resolved.Generation))
            {
                return false;
            }

            if (!MatchesCriterion(UsesTier, _tiers,
                resolved.UsesTier, resolved.Tier))
            {
                return false;
            }

            // Finally, the options
            if (!MatchesCriterion(UsesOption, _options,
                resolved.UsesOption, resolved.Option))
            {
                return false;
            }

            // All matches succeeded, the license matched.
            return true;
        }

        /// <summary>
        /// Update the results
        /// </summary>
        /// <param name="license"></param>
        /// <param name="found"></param>
        /// <param name="version"></param>
        public void UpdateStatus(IPhysicalLicenseInfo license, ref bool found, ref double version)
        {
            // We only care about OK licenses
            if (license.State != PhysicalLicenseState.OK)
            {
                return;
            }

            // This license may satisfy the search criteria.
            if (!IsMatch(license))
            {
                return;
            }

            // Found at least one that matches, and track the version number
            found = true;
            // Only a strictly higher version replaces the current one. The caller seeds the
            // version, for example with 0, and found is never reset to false.
            if (license.Key.VersionAsDouble > version)
            {
                version = license.Key.VersionAsDouble;
            }
        }
              
        /// <summary>
        /// Check to see if this license passes the string criterion match
        /// </summary>
        /// <param name="usesCriterion"></param>
        /// <param name="criterion"></param>
        /// <param name="usesValue"></param>
        /// <param name="value"></param>
        protected bool MatchesCriterion(bool usesCriterion, SortedSet<string> criterion, bool usesValue, string value)
        {
            // Don't care to use this criterion
            if (!usesCriterion)
            {
                return true;
            }

            // Use it and it's in use, but the license template doesn't use the value
            if (!usesValue)
            {
                // A requested criterion fails for a license that does not use that field, so it
                // cannot pass by omission.
                return false;
            }

            // Test the value.
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            // See if the upcased value is on the list
            return criterion.Contains(value.ToUpperInvariant());
        }

        /// <summary>
        /// Return string value of match criterion
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            if (UsesPrefix)
            {
                // The separator is added only after the first part. For example, prefix and tier
                // produce "Prefix=SA, Tier=X".
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
                sb.Append("Prefix=" + string.Join("|", _prefixes));
            }
            if (UsesBaseId)
            {
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
                sb.Append("BaseId=" + string.Join("|", _baseIds));
            }
            if (UsesGeneration)
            {
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
                sb.Append("Gen=" + string.Join("|", _generations));
            }
            if (UsesTier)
            {
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
                sb.Append("Tier=" + string.Join("|", _tiers));
            }
            if (UsesOption)
            {
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
                sb.Append("Opt=" + string.Join("|", _options));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Helper function to load the strings into the set
        /// </summary>
        /// <param name="source">Source strings to upcase and add to the set</param>
        /// <param name="dest">Destination set to contain the strings</param>
        private static void LoadSet(IEnumerable<string> source, SortedSet<string> dest)
        {
            // A null source is treated as empty, which leaves the criterion unused.
            if (source != null)
            {
                foreach (string item in source)
                {
                    // Must be a non-empty, non-whitespace string
                    if (!string.IsNullOrWhiteSpace(item))
                    {
                        // Upcase as a standardized key value
                        string key = item.ToUpperInvariant();

                        // Don't dupe
                        if (!dest.Contains(key))
                        {
                            dest.Add(key);
                        }
                    }
                }
            }
        }

        public bool UsesPrefix
        {
            // A criterion is active exactly when its set is non-empty after loading.
            get { return _prefixes.Count > 0; }
        }

        public bool UsesBaseId
        {
            get { return _baseIds.Count > 0; }
        }

        public bool UsesGeneration
        {
            get { return _generations.Count > 0; }
        }

        public bool UsesTier
        {
            get { return _tiers.Count > 0; }
        }

        public bool UsesOption
        {
            get { return _options.Count > 0; }
        }
        #endregion Implementation

        #region Members
        private SortedSet<string> _prefixes = new SortedSet<string>();
        private SortedSet<string> _baseIds = new SortedSet<string>();
        private SortedSet<string> _generations = new SortedSet<string>();
        private SortedSet<string> _tiers = new SortedSet<string>();
        private SortedSet<string> _options = new SortedSet<string>();
        #endregion Members
    }

}
