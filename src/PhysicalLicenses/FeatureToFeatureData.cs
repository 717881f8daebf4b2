/*
 * Keeps one shared registry that maps license feature strings to feature template data and back,
 * also indexed by data ID and by license group. One instance is built lazily under a static lock,
 * published as an instrument service, and dropped by a registered reset handler. AddFeature writes
 * to all four tables: it keeps the first data seen for each ID and the first data mapped to each
 * feature string, and records the pairing in the group and reverse maps. FindFeature resolves a
 * new feature string by building an unknown identifier and reusing a compatible registered one
 * from the same license group when it finds one, so later lookups of that string hit the table
 * directly. Null or whitespace strings are treated as the empty string throughout, and the
 * constructor registers that string up front.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Agilent.SA.InstInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;
using System.Diagnostics;
using System.Text;

namespace Agilent.SA.PhysicalLicenses
{
    public class FeatureToFeatureData : IFeatureToFeatureData
    {
        /// <summary>
        /// Created on first read of Instance and cleared by Reset; _stateLock guards it and every
        /// write to the four tables.
        /// </summary>
        static private FeatureToFeatureData _instance = null;
        static private object _stateLock = new object();

        /// <summary>
        /// Feature string to data; the first data mapped to a string is kept, and later mappings of
        /// the same string are ignored.
        /// </summary>
        private SortedDictionary<string, IPhysLicFeatureTemplateData> _featureToData;
        /// <summary>
        /// Reverse of the feature map: each data object with every feature string recorded for it.
        /// Keys are ordered by the data type's default comparison, as are the sets in
        /// _licGroupToData.
        /// </summary>
        private SortedDictionary<IPhysLicFeatureTemplateData, SortedSet<string>> _dataToFeature;
        /// <summary>
        /// Data ID to data; the first data registered for an ID is the one that the other three
        /// tables refer to.
        /// </summary>
        private SortedDictionary<string, IPhysLicFeatureTemplateData> _idToData;
        /// <summary>
        /// License group ID to the set of distinct data in that group; FindFeature searches these
        /// sets for a compatible identifier.
        /// </summary>
        private SortedDictionary<string, SortedSet<IPhysLicFeatureTemplateData>> _licGroupToData;

        private FeatureToFeatureData()
        {
            _featureToData = new SortedDictionary<string, IPhysLicFeatureTemplateData>();
            _idToData = new SortedDictionary<string, IPhysLicFeatureTemplateData>();
            _licGroupToData = new SortedDictionary<string, SortedSet<IPhysLicFeatureTemplateData>>();
            _dataToFeature = new SortedDictionary<IPhysLicFeatureTemplateData, SortedSet<string>>();
            // Seeds the empty feature, so a null, empty or whitespace feature, which every lookup
            // turns into the empty string, is found without FindFeature's fallback.
            AddFeature(string.Empty, new PhysicalLicenseAsIsIdentifier(string.Empty));
        }

        public static FeatureToFeatureData Instance
        {
            get
            {
                lock (_stateLock)
                {
                    // Creation, service registration and reset registration happen together under
                    // the lock, so only one instance is published until Reset clears it.
                    if (_instance == null)
                    {
                        _instance = new FeatureToFeatureData();
                        InstrumentServiceProvider.AddService<IFeatureToFeatureData>(_instance);
                        StaticResetHandler.Register(typeof(FeatureToFeatureData), Reset);
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Unregisters the service and drops the instance; the next read of Instance builds a fresh
        /// registry with only the seeded empty feature.
        /// </summary>
        private static void Reset()
        {
            lock (_stateLock)
            {
                if (_instance != null)
                {
                    InstrumentServiceProvider.RemoveKeyValue(typeof(IFeatureToFeatureData));
                    _instance = null;
                }
            }
        }

        #region Feature, LicenseGroupId and ID validation

        /// <summary>
        /// Null, empty and whitespace input all become the empty-string key, matching how
        /// AddFeature stores them.
        /// </summary>
        public bool ContainsFeature(string feature)
        {
            if (string.IsNullOrWhiteSpace(feature))
            {
                feature = string.Empty;
            }

            return _featureToData.ContainsKey(feature);
        }

        public bool ContainsID(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                id = string.Empty;
            }

            return _idToData.ContainsKey(id);
        }

        public bool ContainsLicenseGroup(string licenseGroupId)
        {
            if (string.IsNullOrWhiteSpace(licenseGroupId))
            {
                licenseGroupId = string.Empty;
            }

            return _licGroupToData.ContainsKey(licenseGroupId);
        }

        /// <summary>
        /// Unknown is never treated as a group; other values are looked up by their enum name, so
        /// only a group registered under that exact string matches.
        /// </summary>
        public bool ContainsLicenseGroup(LicenseSpecialGroupEnum licenseGroup)
        {
            if (licenseGroup == LicenseSpecialGroupEnum.Unknown)
            {
                return false;
            }

            return ContainsLicenseGroup(licenseGroup.ToString());
        }
        #endregion

        #region Lookup Result
        /// <summary>
        /// Always returns data for the feature and registers the string if it was new, so a second
        /// call with the same string returns the stored data directly.
        /// </summary>
        public IPhysLicFeatureTemplateData FindFeature(string feature)
        {
            if (string.IsNullOrWhiteSpace(feature))
            {
                feature = string.Empty;
            }

            lock (_stateLock)
            {
                if (_featureToData.ContainsKey(feature))
                {
                    return _featureToData[feature];
                }

                // The identifier built from the feature string supplies the group, base ID, parts
                // and Uses flags compared below.
                IPhysLicFeatureTemplateData newFeatureData =
                    PhysicalLicenseIdentifierBase.CreateUnknownPhysicalLicenseIdentifier(feature);

                if (_licGroupToData.ContainsKey(newFeatureData.LicenseGroupId))
                {
                    // Candidates come only from the same license group. For example, a new feature
                    // that uses prefix, generation and tier matches an existing one with the same
                    // base ID and the same Uses flags only if prefix (unless the existing prefix
                    // is dynamic), generation and tier are equal; parts not in use are not
                    // compared.
                    foreach (IPhysLicFeatureTemplateData existingIdFeatureData in _licGroupToData[newFeatureData.LicenseGroupId])
                    {
                        // Core requirements: the Group IDs should match and the Prefix should both use the Prefix or both not use the Prefix.
                        // An empty prefix probably means the feature string doesn't follow convention and comparison may not be possible.
                        if (!(newFeatureData.BaseId != existingIdFeatureData.BaseId) &&
                            (newFeatureData.UsesPrefix == existingIdFeatureData.UsesPrefix) &&
                            (newFeatureData.UsesGeneration == existingIdFeatureData.UsesGeneration) &&
                            (newFeatureData.UsesHwAccessType == existingIdFeatureData.UsesHwAccessType) &&
                            (newFeatureData.UsesOption == existingIdFeatureData.UsesOption) &&
                            (newFeatureData.UsesTier == existingIdFeatureData.UsesTier))
                        {
                            if (
                                    (!newFeatureData.UsesPrefix || existingIdFeatureData.PrefixIsDynamic ||
                                    (newFeatureData.Prefix == existingIdFeatureData.Prefix)) &&
                                (!newFeatureData.UsesGeneration ||
                                    (newFeatureData.Generation == existingIdFeatureData.Generation)) &&
                                (!newFeatureData.UsesHwAccessType ||
                                    (newFeatureData.HwAccessType == existingIdFeatureData.HwAccessType)) &&
                                (!newFeatureData.UsesOption ||
                                    (newFeatureData.Option == existingIdFeatureData.Option)) &&
                                (!newFeatureData.UsesTier ||
                                    (newFeatureData.Tier == existingIdFeatureData.Tier)))
                            {
                                // The new string is mapped to the existing data and joins its
                                // reverse-map set; when several candidates fit, the first in the
                                // set's sort order wins.
                                AddFeature(feature, existingIdFeatureData);
                                return existingIdFeatureData;
                            }
                        }
                    }
                }

                // Reads back through the table rather than returning newFeatureData, because
                // AddFeature substitutes any data already registered under the same ID.
                AddFeature(feature, newFeatureData);
                return _featureToData[feature];
            }
        }
        #endregion

        #region Lookup List
        /// <summary>
        /// Hands back the stored set itself, not a copy, so it reflects later additions to the
        /// group; an unregistered group gives an empty array.
        /// </summary>
        public IEnumerable<IPhysLicFeatureTemplateData> GetIdsForLicenseGroup(string licenseGroupId)
        {
            if (string.IsNullOrWhiteSpace(licenseGroupId))
            {
                licenseGroupId = string.Empty;
            }

            lock (_stateLock)
            {
                if (_licGroupToData.ContainsKey(licenseGroupId))
                {
                    return _licGroupToData[licenseGroupId];
                }
            }

            return new IPhysLicFeatureTemplateData[0];
        }

        /// <summary>
        /// Lookup all the license IDs associated with this license group.
        /// </summary>
        public IEnumerable<IPhysLicFeatureTemplateData> GetIdsForLicenseGroup(LicenseSpecialGroupEnum licenseGroup)
        {
            if (licenseGroup == LicenseSpecialGroupEnum.Unknown)
            {
                return new IPhysLicFeatureTemplateData[0];
            }

            return GetIdsForLicenseGroup(licenseGroup.ToString());
        }
        #endregion

        #region Reverse Lookup
        public IEnumerable<string> GetFeaturesForFeatureData(IPhysLicFeatureTemplateData featData)
        {
            if (!_dataToFeature.ContainsKey(featData))
            {
                return new string[0];
            }
            // Returns a sorted copy of the feature strings; unregistered data gives an empty
            // array.
            return _dataToFeature[featData].ToArray();
        }
        #endregion

        #region Indexed lookup property
        // get only, don't override.
        public IPhysLicFeatureTemplateData this[string id]
        {
            get
            {
                if (string.IsNullOrWhiteSpace(id))
                {
                    id = string.Empty;
                }
                // No fallback here: an unregistered ID makes the dictionary indexer throw
                // KeyNotFoundException, unlike FindFeature, which creates an entry.
                return _idToData[id];
            }
        }
        #endregion

        #region Add new
        /// <summary>
        /// Allow new features to be registered if the caller is in an authorized assembly.
        /// </summary>
        public void AddFeatures(IEnumerable<KeyValuePair<string, IPhysLicFeatureTemplateData>> features)
        {
            // Unauthorized callers are ignored without an error; the check is on the assembly
            // whose code called this method directly.
            if (!PhysicalLicenseBase.IsAuthorizedAssembly(Assembly.GetCallingAssembly()))
            {
                return;
            }

            // Holding the lock across the loop adds the whole batch before any other locked caller
            // can run; AddFeature takes the same lock again, which C# allows because lock is
            // reentrant on the same thread.
            lock (_stateLock)
            {
                foreach (var feat in features)
                {
                    AddFeature(feat.Key, feat.Value);
                }
            }
        }
        #endregion

        #region Diagnostic Tools

        public void PrintFeatures()
        {
            Trace.WriteLine(ReportFeatures());
        }

        public void PrintIDs()
        {
            Trace.WriteLine(ReportData());
        }

        public void PrintLicenseGroups()
        {
            Trace.WriteLine(ReportLicenseGroups());
        }

        #endregion

        #region Tracing and Reporting support

        public string ReportFeatures()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("================ Feature to Data Table, Count={0} ================",
                _featureToData.Count);
            sb.AppendLine();
            foreach (var kvp in _featureToData)
            {
                sb.AppendFormat("  {0}: {1}", PhysicalLicenseIdentifierBase.ToDisplayString(kvp.Key), kvp.Value.Summary);
                sb.AppendLine();
            }
            sb.AppendFormat("================================================================");
            sb.AppendLine();

            return sb.ToString();
        }

        public string ReportData()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("================ ID Table, Count={0} ================",
                _idToData.Count);
            sb.AppendLine();
            foreach (IPhysLicFeatureTemplateData data in _idToData.Values)
            {
                sb.AppendFormat("  {0}, {1}", data.Summary, ReportIdentifierFeatures(data));
                sb.AppendLine();
            }
            sb.AppendFormat("================================================================");
            sb.AppendLine();

            return sb.ToString();
        }

        public string ReportLicenseGroups()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("================ License Group to Feature Data Table, Count={0} ================",
                _licGroupToData.Count);
            sb.AppendLine();
            foreach (var kvp in _licGroupToData)
            {
                sb.AppendFormat("  {0}, Count={1}:", PhysicalLicenseIdentifierBase.ToDisplayString(kvp.Key), kvp.Value.Count);
                sb.AppendLine();
                foreach (var data in kvp.Value)
                {
                    sb.AppendFormat("      {0}, {1}", data.Summary, ReportIdentifierFeatures(data));
                    sb.AppendLine();
                }
            }
            sb.AppendFormat("================================================================");
            sb.AppendLine();

            return sb.ToString();
        }
        #endregion

        #region Private methods

        private void AddFeature(string feature, IPhysLicFeatureTemplateData featureData)
        {
            // Null data is dropped without registering the feature string.
            if (featureData == null)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(feature))
            {
                feature = string.Empty;
            }

            lock (_stateLock)
            {
                // First data per ID wins; a later object with the same ID is swapped for the
                // registered one, so the tables below hold a single object per ID.
                if (!_idToData.ContainsKey(featureData.ID))
                {
                    _idToData.Add(featureData.ID, featureData);
                }
                else
                {
                    featureData = _idToData[featureData.ID];
                }

                // An existing feature mapping is not overridden, but the group and reverse-map
                // steps below still run.
                if (!_featureToData.ContainsKey(feature))
                {
                    _featureToData.Add(feature, featureData);
                }

                // Group and reverse-map sets are created on first use; the Contains checks make
                // repeated registration of the same pair change nothing.
                SortedSet<IPhysLicFeatureTemplateData> licGroupHash;
                if (!_licGroupToData.ContainsKey(featureData.LicenseGroupId))
                {
                    licGroupHash = new SortedSet<IPhysLicFeatureTemplateData>();
                    _licGroupToData.Add(featureData.LicenseGroupId, licGroupHash);
                }
                else
                {
                    licGroupHash = _licGroupToData[featureData.LicenseGroupId];
                }
                if (!licGroupHash.Contains(featureData))
                {
                    licGroupHash.Add(featureData);
                }

                SortedSet<string> dataToFeature;
                if (!_dataToFeature.ContainsKey(featureData))
                {
                    dataToFeature = new SortedSet<string>();
                    _dataToFeature.Add(featureData, dataToFeature);
                }
                else
                {
                    dataToFeature = _dataToFeature[featureData];
                }
                if (!dataToFeature.Contains(feature))
                {
                    dataToFeature.Add(feature);
                }
            }
        }

        /// <summary>
        /// Gives Count=0 for null, unregistered or empty data, else the sorted feature strings
        /// joined with '|', as in Count=2, Features=A|B.
        /// </summary>
        private string ReportIdentifierFeatures(IPhysLicFeatureTemplateData featureData)
        {
            if (featureData == null || !_dataToFeature.ContainsKey(featureData))
            {
                return "Count=0";
            }

            SortedSet<string> set = _dataToFeature[featureData];
            if (set.Count == 0)
            {
                return "Count=0";
            }

            return string.Format("Count={0}, Features={1}",
                set.Count, string.Join("|", set));
        }
        #endregion

        #region Object overrides
        /// <summary>
        /// Several feature strings can share one ID, so the feature count can be higher than the ID
        /// count.
        /// </summary>
        public override string ToString()
        {
            return string.Format("ID Count={0}; Feature Count={1}",
                _idToData.Count, _featureToData.Count);
        }
        #endregion
    }
}
