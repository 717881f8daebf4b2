using System;
using System.Collections.Generic;
using Agilent.SA.Utils;
using Agilent.SA.PhysicalLicenseInterfaces;

using PLNC = Agilent.SA.PhysicalLicenseInterfaces.PhysLicNamingConventions;

namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// Abstract base class for making good/bad decisions based on having a 
    /// license part of the given special group with an option from a 
    /// given list.
    /// </summary>
    public abstract class SpecialGroupOptionSubsetFilterBase : IPhysLicenseSearchFilter
    {
        #region Construction
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Name of this instance.</param>
        /// <param name="group">The special group of interest.</param>
        /// <param name="optionList">The list of options of interest in that special group.</param>
        protected SpecialGroupOptionSubsetFilterBase(string name, LicenseSpecialGroupEnum group, IEnumerable<string> optionList)
        {
            _group = group;

            // Make sure there's an option list
            AssertUtil.DebugAssert(GetType().Name + "()", optionList != null,
                "Must supply an option list!");

            // Load the given prefixes into the member list
            if (optionList != null)
            {
                foreach (string option in optionList)
                {
                    // Upcase as a standardized key value
                    string key = option.ToUpperInvariant();

                    // Don't dupe
                    if (!_optionList.Contains(key))
                    {
                        _optionList.Add(key);
                    }
                }
            }

            // Save given name
            _name = name;
        }
        #endregion Construction

        #region IPhysLicenseSearchFilter
        /// <summary>
        /// Always returns true.
        /// </summary>
        public bool CanBeId
        {
            get { return true; }
        }

        /// <summary>
        /// Descriptive name of the filter instance.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        public bool PassesFilter(IPhysicalLicense phyLicense)
        {
            if (phyLicense == null)
            {
                return false;
            }
            return PassesFilter(phyLicense.TemplateData);
        }

        /// <summary>
        /// Check if the available license matches the given special group and has a (partial) option from the list.
        /// </summary>
        /// <param name="phyLicData">License template data to check.</param>
        public bool PassesFilter(IPhysLicFeatureTemplateData phyLicData)
        {
            // We only care about special group licenses.
            if (phyLicData.LicenseSpecialGroup != _group)
            {
                // Licenses outside the chosen group always pass. Only members of the group are
                // judged by option.
                return true;
            }

            // Get option using same case handling as the option list, if possible.
            string testOption = phyLicData.UsesOption ? phyLicData.Option.ToUpperInvariant() : string.Empty;

            // This option is of interest, so fall into the criterion test
            if (_optionList.Count > 0)
            {
                foreach (string option in _optionList)
                {
                    if (testOption == option)
                    {
                        // The accept variant passes on a match. The reject variant fails on it.
                        return OnListResult;
                    }
                }
            }

            // No match found; return the opposite of the on-list result.
            return !OnListResult;
        }

        /// <summary>
        /// Return name of this filter
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
        #endregion IPhysLicenseSearchFilter

        #region Implementation
        /// <summary>
        /// Return the true/false value expected if the license matches the filter criterion.
        /// Used to make a "good" and "bad" filter out of this class.
        /// </summary>
        protected abstract bool OnListResult { get; }
        #endregion Implementation

        #region Member variables
        /// <summary>
        /// List of options to filter off/on of
        /// </summary>
        private SortedSet<string> _optionList = new SortedSet<string>();

        /// <summary>
        /// Name of this instance
        /// </summary>
        private readonly string _name;

        /// <summary>
        /// The license special group of interest.
        /// </summary>
        private readonly LicenseSpecialGroupEnum _group;
        #endregion Member variables
    }

    /// <summary>
    /// "Good" special group option filter
    /// </summary>
    public class SpecialGroupAcceptOptSubsetFilter : SpecialGroupOptionSubsetFilterBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="group">The special group of interest.</param>
        /// <param name="acceptList">The list of options of interest in that special group that are allowed.</param>
        public SpecialGroupAcceptOptSubsetFilter(LicenseSpecialGroupEnum group, IEnumerable<string> acceptList)
            : base(string.Format("{0}[{1}]", group, acceptList == null ? string.Empty : string.Join("|", acceptList)), group, acceptList)
        {
        }

        /// <summary>
        /// Option constructor for those lazy or only wanting to check one option.
        /// </summary>
        /// <param name="acceptOpt">
        /// The option to accept.  If null, no options in list are accepted.
        /// </param>
        public SpecialGroupAcceptOptSubsetFilter(LicenseSpecialGroupEnum group, string acceptOpt)
            : this(group, acceptOpt == null ? null : new string[] { acceptOpt })
        {
        }

        /// <summary>
        /// If the license special group option is in the list, passes, else fails
        /// </summary>
        protected override bool OnListResult
        {
            // Passing a null single option builds an empty list, so every license in the group
            // fails this filter.
            get { return true; }
        }
    }

    /// <summary>
    /// "Bad" special group option filter
    /// </summary>
    public class SpecialGroupRejectSubsetFilter : SpecialGroupOptionSubsetFilterBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="group">The special group of interest.</param>
        /// <param name="rejectList">The list of options of interest in that special group that are rejected.</param>
        public SpecialGroupRejectSubsetFilter(LicenseSpecialGroupEnum group, IEnumerable<string> rejectList)
            : base(string.Format("{0}[!{1}]", group, rejectList == null ? string.Empty : string.Join("|!", rejectList)), group, rejectList)
        {
        }

        /// <summary>
        /// Option constructor for those lazy or only wanting to check one option.
        /// </summary>
        /// <param name="rejectOpt">
        /// The option to reject.  If null, no options in list are rejected.
        /// </param>
        public SpecialGroupRejectSubsetFilter(LicenseSpecialGroupEnum group, string rejectOpt)
            : this(group, rejectOpt == null ? null : new string[] { rejectOpt })
        {
        }

        /// <summary>
        /// If the license special group option is in the list, fails, else passes
        /// </summary>
        protected override bool OnListResult
        {
            // Passing a null single option builds an empty list, so every license in the group
            // passes this filter.
            get { return false; }
        }
    }
}
