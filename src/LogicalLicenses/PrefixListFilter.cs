using System;
using System.Collections.Generic;
using Agilent.SA.Utils;
using Agilent.SA.PhysicalLicenseInterfaces;
using PLNC = Agilent.SA.PhysicalLicenseInterfaces.PhysLicNamingConventions;

namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// Accept or reject license entries whose prefix value is in the prefix list.
    /// </summary>
    public abstract class PrefixListFilterBase : IPhysLicenseSearchFilter
    {
        #region IPhysLicenseSearchFilter
        /// <summary>
        /// Return true of the license has a "good" prefix
        /// </summary>
        /// <param name="phyLicData"></param>
        /// <remarks>Licenses without prefixes pass the filter, as do prefixes
        /// in the prefix list.</remarks>
        public bool PassesFilter(IPhysLicFeatureTemplateData phyLicData)
        {
            // Default, no prefix
            string prefix = string.Empty;
            // A license with no prefix is tested as the empty string. It meets the list only if an
            // empty prefix was supplied.
            if (phyLicData.UsesPrefix)
            {
                if (phyLicData.PrefixIsDynamic)
                {
                    // A dynamic prefix is resolved by the derived class, and by default it becomes
                    // the model default prefix. This keeps dynamic-prefix licenses comparable with
                    // fixed prefixes.
                    prefix = OnDynamicPrefix(phyLicData);
                }
                else
                {
                    // Case-standardize
                    prefix = phyLicData.Prefix.ToUpperInvariant();
                }
            }

            // Pass if the prefix matches the "good" prefix.
            if (_prefixList.Contains(prefix))
            {
                // The accept variant returns true here. The reject variant returns false.
                return OnListResult;
            }

            // Else, default to a good prefix match (passes) logic 
            // and this isn't on the list, so fails
            return !OnListResult;

        }

        /// <summary>
        /// Return true of the license has a "good" prefix.
        /// </summary>
        /// <param name="phyLicense"></param>
        /// <remarks>Licenses without prefixes pass the filter, as do prefixes
        /// in the prefix list.</remarks>
        public bool PassesFilter(IPhysicalLicense phyLicense)
        {
            if (phyLicense == null)
            {
                return false;
            }
            // This overload checks the resolved feature data, not the template data. Dynamic
            // prefixes are therefore already concrete here, and OnDynamicPrefix is not used.
            return PassesFilter(phyLicense.FeatureData);
        }

        /// <summary>
        /// Return true of the license has a "good" prefix
        /// </summary>
        /// <param name="phyLicData"></param>
        /// <remarks>Licenses without prefixes pass the filter, as do prefixes
        /// in the prefix list.</remarks>
        public bool PassesFilter(IPhysLicFeatureResolvedData phyLicData)
        {
            // Default, no prefix
            string prefix = phyLicData.UsesPrefix ? phyLicData.Prefix.ToUpperInvariant() : string.Empty;

            // Pass if the prefix matches the "good" prefix.
            if (_prefixList.Contains(prefix))
            {
                return OnListResult;
            }

            // Else, default to a good-prefix match (passes) logic 
            // and this isn't on the list, so fails
            return !OnListResult;
        }

        /// <summary>
        /// Descriptive name of the filter instance.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Always use the full ID matching method.
        /// </summary>
        public bool CanBeId { get { return false; } }


        /// <summary>
        /// Return name of this filter
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
        #endregion

        #region Implementation

        /// <summary>
        /// Return the true/false value expected if the prefix matches the list.
        /// Used to make a "good" and "bad" prefix filter out of this class.
        /// </summary>
        protected abstract bool OnListResult { get; }

        /// <summary>
        /// Construction shared between Accept and Reject derivations of this class.
        /// </summary>
        /// <param name="name">Name of this instance.</param>
        /// <param name="prefixList">The prefixes to filter off/on of</param>
        protected PrefixListFilterBase(string name, IEnumerable<string> prefixList)
        {
            // Make sure there's a prefix list
            AssertUtil.DebugAssert(GetType().Name + "()", prefixList != null,
                "Must supply a prefix list!");

            // Load the given prefixes into the member list
            if (prefixList != null)
            {
                // Entries are upper-cased so that, combined with upper-casing the license prefix,
                // matching ignores case. A null entry in the list throws.
                foreach (string prefix in prefixList)
                {
                    // Upcase as a standardized key value
                    string key = prefix.ToUpperInvariant();

                    // Don't dupe
                    if (!_prefixList.Contains(key))
                    {
                        _prefixList.Add(key);
                    }
                }
            }

            // Save given name
            _name = name;
        }

        /// <summary>
        /// Allow derived classes to remove the prefix value to match things like "EC-".
        /// </summary>
        /// <param name="phyLicData">The license template data for this model of instrument.</param>
        /// <returns>The prefix to be checked.</returns>
        protected virtual string OnDynamicPrefix(IPhysLicFeatureTemplateData phyLicData)
        {
            // By default, assume the model model default prefix value
            // and upcase for case-insensitive checks later.
            return PLNC.ModelDefaultPrefix.ToUpperInvariant();
        }
        #endregion

        #region Member variables
        /// <summary>
        /// List of prefixes to filter off/on of
        /// </summary>
        SortedSet<string> _prefixList = new SortedSet<string>();

        /// <summary>
        /// Name of this instance
        /// </summary>
        readonly string _name;
        #endregion
    }

    /// <summary>
    /// "Good" filter subclass of the prefix base filter.  If the license has this prefix, it passes.
    /// </summary>
    public class PrefixListAcceptFilter : PrefixListFilterBase
    {
        /// <summary>
        /// Constructor for those that wish to pass a single prefix.
        /// </summary>
        /// <param name="prefix">The specific prefix that passes.</param>
        public PrefixListAcceptFilter(string prefix)
            : base("Accept Prefix=" + prefix, new string[] { prefix })
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="prefixes">The list of prefix values that passes.</param>
        public PrefixListAcceptFilter(IEnumerable<string> prefixes)
            : base("Accept Prefixes=" + string.Join("|", prefixes), prefixes)
        {
        }

        /// <summary>
        /// If the license is in the prefix list, return true, else false
        /// </summary>
        protected override bool OnListResult
        {
            get { return true; }
        }
    }

    /// <summary>
    /// "Bad" filter subclass of the prefix base filter.  If the license has this prefix, it FAILS.
    /// </summary>
    public class PrefixListRejectFilter : PrefixListFilterBase
    {
        /// <summary>
        /// Constructor for those just wishing to reject a single prefix.
        /// </summary>
        /// <param name="prefix">The prefix that fails the filter.</param>
        public PrefixListRejectFilter(string prefix)
            : base("Reject Prefix=" + prefix, new string[] { prefix })
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="prefixes">The list of prefix values that fails the filter.</param>
        public PrefixListRejectFilter(IEnumerable<string> prefixes)
            : base("Reject Prefixes=" + string.Join("|", prefixes), prefixes)
        {
        }

        /// <summary>
        /// If the license is in the prefix list, return false, else true
        /// </summary>
        protected override bool OnListResult
        {
            // With the reject variant, a license whose prefix is absent from the list passes. This
            // includes licenses with no prefix, unless the list contains an empty string.
            get { return false; }
        }
    }

    /// <summary>
    /// Only check the options licensed providing EIQ when accessing the embedded FW,
    /// which is license ID 9060.
    /// </summary>
    public class EssentialFwImplicitLicFilter : IPhysLicenseSearchFilter
    {
        /// <summary>
        /// Base ID of the embedded FW license.
        /// </summary>
        private const string EfwBaseId = "9060";

        /// <summary>
        /// List of selections to deny from being licensed from within the instrument.
        /// e.g. EFW or EIQ.
        /// </summary>
        private SortedSet<string> _rejectOptions = new SortedSet<string>();

        /// <summary>
        /// Properties with the advanced method will choose the most capable license.
        /// Since EFW versus EIQ from files are both "on" from the embedded FW, we seek
        /// to get EIQ licensed when using the embedded FW, and this example
        /// led to this class existing.
        /// </summary>
        /// <param name="rejectList">The options to reject from ID 9060</param>
        public EssentialFwImplicitLicFilter(IEnumerable<string> rejectList)
        {
            // Make sure there's a reject list
            AssertUtil.DebugAssert(GetType().Name + "()", rejectList != null,
                "Must supply an option list!");

            // Store the forbidden options
            foreach (string option in rejectList)
            {
                // Null and empty options are dropped. Unlike the other filters, options are stored
                // without upper-casing, so matching is case-sensitive.
                if (!string.IsNullOrEmpty(option))
                {
                    // Not already stored
                    if (!_rejectOptions.Contains(option))
                    {
                        // Add the option
                        _rejectOptions.Add(option);
                    }
                }
            }
        }

        /// <summary>
        /// This filter conditionally looks at the Option, so return false
        /// </summary>
        public bool CanBeId
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Human-readable descriptive name of the filter instance.
        /// </summary>
        public string Name
        {
            get 
            {
                return string.Format("Reject {0} Options: {1}", 
                    EfwBaseId, string.Join("|", _rejectOptions));
            }
        }

        /// <summary>
        /// Check if the license template is EFW-related and is allowed.
        /// </summary>
        /// <param name="phyLicData">The license to check.</param>
        /// <returns>true if the option is not on the reject list.</returns>
        public bool PassesFilter(IPhysLicFeatureTemplateData phyLicData)
        {
            // If the license is not for the embedded FW license, then pass.
            if (phyLicData.BaseId != EfwBaseId)
            {
                // Only licenses with base ID "9060" are examined. Every other license passes.
                return true;
            }

            // Or, if it is not option driven, then pass.
            if (!phyLicData.UsesOption)
            {
                // A 9060 license that carries no option is never rejected.
                return true;
            }

            // If it's in the list, then fail.  Otherwise, pass.
            if (_rejectOptions.Contains(phyLicData.Option))
            {
                return false;
            }

            // Not in the list, must be okay.
            return true;
        }

        /// <summary>
        /// This filter conditionally looks at the Option, so 
        /// lookup the license template information and return
        /// </summary>
        /// <param name="phyLicense">
        /// The physical license to check against the filter
        /// </param>
        public bool PassesFilter(IPhysicalLicense phyLicense)
        {
            if (phyLicense == null)
            {
                return false;
            }
            return PassesFilter(phyLicense.TemplateData);
        }

        // Commonly used reject lists
        public static readonly string[] RejectEfwAndEiqList = new string[] { "EFW", "EIQ" };
        /// <summary>
        /// These shared arrays are public and can be modified. Each filter copies their contents at
        /// construction, so later edits do not affect filters already built.
        /// </summary>
        public static readonly string[] RejectEiqList = new string[] { "EIQ" };
        public static readonly string[] RejectEfwList = new string[] { "EFW" };
    }
}
