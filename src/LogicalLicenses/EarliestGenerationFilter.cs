using System;
using System.Collections.Generic;
using Agilent.SA.PhysicalLicenseInterfaces;
using PLNC = Agilent.SA.PhysicalLicenseInterfaces.PhysLicNamingConventions;

namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// Instance version of select licenses with a generation greater than or equal to given value.
    /// </summary>
    public class EarliestGenerationFilter : IPhysLicenseSearchFilter
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="earliestGeneration">
        /// The minimum generation value needed (inclusive).
        /// </param>
        public EarliestGenerationFilter(string earliestGeneration)
        {
            // This is upper-cased once here, so Name and comparisons use the same form. A null
            // argument throws.
            _earliestGeneration = earliestGeneration.ToUpperInvariant();
        }

        /// <summary>
        /// Returns false because changing generations does not change ID
        /// </summary>
        public bool CanBeId
        {
            get { return false; }
        }

        /// <summary>
        /// Descriptive name of the filter instance.
        /// </summary>
        public string Name
        {
            get { return "Generation >= " + _earliestGeneration; }
        }

        /// <summary>
        /// Under the hood, this falls back to PassesFilter(IPhysLicFeatureTemplateData phyLicData)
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

        /// <summary>
        /// Check if the license's generation is equal to or later than the 
        /// minimum earliest generation. It is assumed that licenses with 
        /// the same prefix (SA, EMC, etc) will have the same generation naming 
        /// convention.  For example, A > B > ... > G
        /// </summary>
        /// <param name="phyLicData">License template data to check.</param>
        /// <returns>true the generation matches the supplied list.</returns>
        public bool PassesFilter(IPhysLicFeatureTemplateData phyLicData)
        {
            // Not all available licenses use generation; get out if so.
            if (!phyLicData.UsesGeneration)
            {
                // Licenses that do not use a generation always pass, so this filter can only
                // reject generation-bearing licenses.
                return true;
            }

            // This is an ordinal-style string comparison, not a numeric one, and the license
            // generation is not upper-cased here. For example, "C" passes a minimum of "B", while
            // "b" compares differently from "B".
            return phyLicData.Generation.CompareTo(_earliestGeneration) >= 0;
        }

        /// <summary>
        /// Return name of this filter
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Minimum earliest generation.
        /// </summary>
        private string _earliestGeneration;
    }

    /// <summary>
    /// Filter that passes licenses whose generation values match any value in the list.
    /// </summary>
    public class GenerationListFilter : IPhysLicenseSearchFilter
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="generationList">
        /// A list of generation values that pass this filter.
        /// </param>
        public GenerationListFilter(IEnumerable<string> generationList)
        {
            // Load the given generation values into the member list
            foreach (string generation in generationList)
            {
                // Upcase as a standardized key value
                string key = generation.ToUpperInvariant();

                // Don't dupe
                if (!_generationList.Contains(key))
                {
                    // Entries are stored upper-cased, but the license generation is looked up as
                    // it stands. Only an upper-case generation can match.
                    _generationList.Add(key);
                }
            }
        }

        /// <summary>
        /// Returns false because changing generations does not change ID
        /// </summary>
        public bool CanBeId
        {
            get { return false; }
        }

        /// <summary>
        /// Descriptive name of the filter instance.
        /// </summary>
        public string Name
        {
            get
            {
                return "Generation one of " + string.Join("|", _generationList);
            }
        }

        /// <summary>
        /// Under the hood, this falls back to PassesFilter(IPhysLicFeatureTemplateData phyLicData)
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

        /// <summary>
        /// Check if the license's generation is in the list
        /// </summary>
        /// <param name="phyLicData">License template data to check.</param>
        /// <returns>true the generation matches the supplied list.</returns>
        public bool PassesFilter(IPhysLicFeatureTemplateData phyLicData)
        {
            // Not all available licenses use generations
            if (!phyLicData.UsesGeneration)
            {
                // Licenses without a generation pass whatever the list contains, including an
                // empty list.
                return true;
            }

            // Check for a match in the generation list
            return _generationList.Contains(phyLicData.Generation);
        }

        /// <summary>
        /// Return name of this filter
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        // Private values
        private SortedSet<string> _generationList = new SortedSet<string>();
    }
}
