using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.Utils;

namespace Agilent.SA.PhysicalLicenses
{
    /// <summary>
    /// Identifies an enhancement feature by generation plus optional option base. Sorts by
    /// generation, then places an empty or null option base ahead of any non-empty one, so the
    /// plain feature comes before its TRL and BETA variants.
    /// </summary>
    public class EnhancementFeatureId : IComparable<EnhancementFeatureId>
    {
        #region Private

        private string _baseFeatureGeneration;
        private string _optionBase;

        #endregion

        public EnhancementFeatureId(string baseFeatureGeneration, string optionBase)
        {
            // A null generation becomes empty so CompareTo can call
            // BaseFeatureGeneration.CompareTo without a null check. The option base may stay null;
            // CompareTo treats null and empty as equal.
            _baseFeatureGeneration = baseFeatureGeneration ?? string.Empty;
            _optionBase = optionBase;
        }

        #region IComparable<EnhancementFeatureId> Members

        public string BaseFeatureGeneration
        {
            get { return _baseFeatureGeneration; }
        }

        public string OptionBase
        {
            get { return _optionBase; }
        }

        public int CompareTo(EnhancementFeatureId other)
        {
            int result = 0;

            // Do the generation first, in case the MXA format becomes more popular.
            result = BaseFeatureGeneration.CompareTo(other.BaseFeatureGeneration);
            if (result != 0)
            {
                return result;
            }

            // This seems complicated because it is to put the empty option bases first.
            if (!string.IsNullOrEmpty(OptionBase) || !string.IsNullOrEmpty(other.OptionBase))
            {
                if (string.IsNullOrEmpty(OptionBase))
                {
                    return -1;
                }
                if (string.IsNullOrEmpty(other.OptionBase))
                {
                    return 1;
                }

                result = OptionBase.CompareTo(other.OptionBase);
                return result;
            }

            return result;
        }

        public override string ToString()
        {
            // An empty generation shows as "<empty>" so it still shows up in trace output. For
            // example ("", "TRL") prints "<empty>-TRL".
            string gen = string.IsNullOrEmpty(_baseFeatureGeneration) ? "<empty>" : _baseFeatureGeneration;
            if (string.IsNullOrEmpty(_optionBase))
            {
                return gen;
            }
            else
            {
                return string.Format("{0}-{1}", gen, _optionBase);
            }
        }
        #endregion
    }

    /// <summary>
    /// Information for one level for an enhancement. This is the entry format for lic file entries
    /// for enhancements.
    /// </summary>
    public class EnhancementLevelEntry : IComparable<EnhancementLevelEntry>
    {
        #region Private

        private EnhancementFeatureId _featureId;
        private int _level;
        private string _description;
        private FwRev _initialNPI;
        private FwRev _betaNPI;
        #endregion

        public EnhancementLevelEntry(string baseFeatureGeneration, string optionBase,
                                     int level, FwRev initialNPI = null, FwRev betaNPI = null,
                                     string desc = null)
        {
            _featureId = new EnhancementFeatureId(baseFeatureGeneration, optionBase);
            _description = desc;
            _level = level;

            _initialNPI = initialNPI;

            // Either revision given: a betaNPI passed without an initialNPI is kept.
            if ((_initialNPI != null) || (betaNPI != null))
            {
                // The beta revision defaults to the initial one, and it is then held no later than
                // the initial revision. For example, initial 5 and beta 7 give beta 5.
                _betaNPI = (betaNPI == null) ? initialNPI : betaNPI;
                if ((_initialNPI != null) && _initialNPI.CompareTo(_betaNPI) < 0)
                {
                    _betaNPI = _initialNPI;
                }
            }
        }

        public EnhancementLevelEntry(string baseFeatureGeneration,
                                     int level, FwRev initialNPI = null, FwRev betaNPI = null)
            : this(baseFeatureGeneration, null, level, initialNPI, betaNPI, null) { }

        /// <summary>
        /// Copies an entry under a trial or beta ID. The level and revisions come from the source
        /// entry, and the description is replaced.
        /// </summary>
        public EnhancementLevelEntry(EnhancementFeatureId specialId, EnhancementLevelEntry entry, string desc)
            : this(specialId.BaseFeatureGeneration, specialId.OptionBase,
            entry.Level, entry.InitialNPI, entry.BetaNPI, desc)
        {
        }

        #region IComparable<EnhancementLevelEntry> Members

        public string Description { get { return _description; } }

        public EnhancementFeatureId FeatureId { get { return _featureId; } }

        public int Level { get { return _level; } }

        public FwRev InitialNPI { get { return _initialNPI; } }
        public FwRev BetaNPI { get { return _betaNPI; } }

        /// <summary>
        /// Orders by level first and feature ID second, so levels from different features
        /// interleave when sorted.
        /// </summary>
        public int CompareTo(EnhancementLevelEntry other)
        {
            int result = 0;

            result = _level.CompareTo(other._level);
            if (result != 0) return result;

            result = FeatureId.CompareTo(other.FeatureId);
            return result;
        }

        public override string ToString()
        {
            if (string.IsNullOrEmpty(_description))
            {
                return string.Format("{0}: {1}", _featureId.ToString(), _level);
            }
            else
            {
                return string.Format("{0}: {1}, '{2}'", _featureId.ToString(), _level, _description);
            }
        }
        #endregion
    }

    /// <summary>
    /// Contains the info for all levels for an enhancements when the collection (File) is limited to one feature. 
    /// This is the collection format for lic file collections and memory only lic collections.
    /// </summary>
    public class EnhancementFeatureEntries
    {
        #region Private

        private object _stateLock = new object();
        private SortedDictionary<int, EnhancementLevelEntry> _entries = new SortedDictionary<int, EnhancementLevelEntry>();

        #endregion

        /// <summary>
        /// A null entry only raises a debug assert. The next line still dereferences it, so the
        /// constructor throws on null.
        /// </summary>
        public EnhancementFeatureEntries(EnhancementLevelEntry entry,
                                               bool forceInitialNpiCheck = false,
                                               bool isBetaLicense = false)
        {
            if (entry == null)
            {
                AssertUtil.DebugAssert(string.Format("{0} constructor", GetType().Name), false,
                    string.Format("Cannot construct an instance of {0} without at least one {1} entry",
                    GetType(), typeof(EnhancementLevelEntry).Name));
            }

            FeatureId = entry.FeatureId;
            Description = entry.Description;
            ForceInitialNpiCheck = forceInitialNpiCheck;
            IsBetaLicense = isBetaLicense;
            // Keyed by level. The first entry seeds FeatureId and Description, and later entries
            // never change FeatureId.
            _entries.Add(entry.Level, entry);
        }

        public EnhancementFeatureId FeatureId { get; private set; }

        /// <summary>
        /// The common description of the enhancement feature.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// When true, will force an error when the level is too high, even if used with the special IDs for trial and beta.
        /// </summary>
        public bool ForceInitialNpiCheck { get; private set; }
        /// <summary>
        /// When true, will have a special beta message if too high.
        /// </summary>
        public bool IsBetaLicense { get; private set; }

        /// <summary>
        /// Builds a new table on every read, with a starting level of 0 and one row per level in
        /// ascending order. Callers get a snapshot, not a live view.
        /// </summary>
        public EnhancementVersionToLevelTable LevelTable
        {
            get
            {
                EnhancementVersionToLevelTable result =
                    new EnhancementVersionToLevelTable(FeatureId.ToString(), 0);
                lock (_stateLock)
                {
                    foreach (EnhancementLevelEntry entry in _entries.Values)
                    {
                        result.Add(entry.Level,
                            entry.InitialNPI, entry.BetaNPI, PhysicalLicenseFactoryBase.DebugSwitch.TraceVerbose,
                            ForceInitialNpiCheck, IsBetaLicense);
                    }
                }
                return result;
            }
        }

        public void AddEntry(EnhancementLevelEntry entry)
        {
            lock (_stateLock)
            {
                // The first entry added for a level wins. Later duplicates are ignored, even when
                // they carry different revisions.
                if (_entries.ContainsKey(entry.Level)) // Don't allow overriding existing entry
                {
                    return;
                }

                if (string.IsNullOrEmpty(Description) && !string.IsNullOrEmpty(entry.Description))
                {
                    Description = entry.Description; // save first non-empty description
                }

                _entries.Add(entry.Level, entry);
            }
        }

        /// <summary>
        /// Special case used for trial/beta where the highest firmware level is used. 
        /// Allows putting dev in the same file.
        /// </summary>
        public void MergeEntry(EnhancementLevelEntry entry)
        {
            lock (_stateLock)
            {
                // For an existing level, an entry that is already present is rebuilt. Each revision
                // is the earlier of the two: the new one when both sides have one and it is
                // earlier, else the old one. If the new entry has none, that revision becomes null.
                // For example, old NPI 3 with new NPI 2 gives 2, and old NPI 3 with new NPI null
                // gives null.
                if (_entries.ContainsKey(entry.Level))
                {
                    var changed = false;
                    var oldEntry = _entries[entry.Level];
                    FwRev initialNPI = (entry.InitialNPI == null) ? null : oldEntry.InitialNPI;

                    if ((oldEntry.InitialNPI != null) && (entry.InitialNPI != null))
                    {
                        if (oldEntry.InitialNPI.CompareTo(entry.InitialNPI) > 0)
                        {
                            changed = true;
                            initialNPI = entry.InitialNPI;
                        }
                    }
                    else if (oldEntry.InitialNPI != null)
                    {
                        changed = true;
                    }

                    FwRev betaNPI = (entry.BetaNPI == null) ? null : oldEntry.BetaNPI;
                    if ((oldEntry.BetaNPI != null) && (entry.BetaNPI != null))
                    {
                        if (oldEntry.BetaNPI.CompareTo(entry.BetaNPI) > 0)
                        {
                            changed = true;
                            betaNPI = entry.BetaNPI;
                        }
                    }
                    else if (oldEntry.BetaNPI != null)
                    {
                        changed = true;
                    }

                    if (changed)
                    {
                        // The rebuild goes through the entry constructor, so the beta revision is
                        // again held no later than the initial one.
                        var newEntry = new EnhancementLevelEntry(
                            oldEntry.FeatureId.BaseFeatureGeneration, oldEntry.FeatureId.OptionBase,
                            oldEntry.Level, initialNPI, betaNPI, oldEntry.Description);
                        _entries[entry.Level] = newEntry;
                    }
                }
                else
                {
                    AddEntry(entry);
                }
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(FeatureId);

            // Reads _entries without taking _stateLock.
            EnhancementLevelEntry[] entryArray = new EnhancementLevelEntry[_entries.Count];
            _entries.Values.CopyTo(entryArray, 0);
            foreach (var entry in entryArray)
            {
                sb.Append(string.Format(", Level {0}", entry.Level));
                if (entry.InitialNPI != null)
                {
                    // The beta revision is printed only when it differs from the NPI revision.
                    if ((entry.BetaNPI != null) && (entry.BetaNPI.CompareTo(entry.InitialNPI) != 0))
                    {
                        sb.Append(string.Format(" Beta: {0}", entry.BetaNPI.VersionText));
                    }
                    sb.Append(string.Format(" NPI: {0}", entry.InitialNPI.VersionText));
                }
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Contains all enhancement info in a lic file. Not intended to be public (it is available to MXA PlatformAdmin via interface).
    /// </summary>
    public class EnhancementInfo
    {
        #region Private

        private string _description;
        private SortedList<EnhancementFeatureId, EnhancementFeatureEntries> _entries =
            new SortedList<EnhancementFeatureId, EnhancementFeatureEntries>();

        #endregion

        /// <summary>
        /// Groups entries by feature ID. Every entry also feeds the TRL and BETA entries for its
        /// generation and the maximum levels, so these tables depend on the order the entries
        /// arrive in.
        /// </summary>
        public EnhancementInfo(string description, IEnumerable<EnhancementLevelEntry> entries)
        {
            MaxLevel = 0;
            MaxBetaLevel = 0;
            MaxTrialLevel = 0;
            _description = description;

            foreach (EnhancementLevelEntry entry in entries)
            {
                if (!_entries.ContainsKey(entry.FeatureId))
                {
                    _entries.Add(entry.FeatureId, new EnhancementFeatureEntries(entry));
                }
                else
                {
                    _entries[entry.FeatureId].AddEntry(entry);
                }

                // Runs for every entry, including entries whose option base is already TRL or
                // BETA.
                UpdateTrialAndBetaEntries(entry);
            }
        }

        /// <summary>
        /// MXA's description of the enhancement.
        /// </summary>
        public string CommonDescription { get { return _description; } }

        /// <summary>
        /// The maximum special ID level (next to the trial level, which may be the same as the beta level).
        /// Used by MXA.
        /// </summary>
        public int MaxBetaLevel { get; private set; }
        /// <summary>
        /// The maximum special ID level (next to the beta level and lower than the dev level, which may be the same as the beta level).
        /// Used by MXA.
        /// </summary>
        public int MaxTrialLevel { get; private set; }
        /// <summary>
        /// The maximum special ID level of all (trial, beta, and dev levels are all the same and this is it).
        /// Used by MXA.
        /// </summary>
        public int MaxLevel { get; private set; }

        private void UpdateTrialAndBetaEntries(EnhancementLevelEntry entry)
        {
            UpdateMaxLevels(entry);

            var trialId = MakeTrialFeatureId(entry.FeatureId.BaseFeatureGeneration);
            var trialEntry = new EnhancementLevelEntry(trialId, entry, string.Format("{0} (Trial)", _description));
            // Trial entries get forceInitialNpiCheck set; beta entries also get isBetaLicense set.
            // Both use MergeEntry, so for a shared level the earliest revisions are kept.
            MergeEntry(entry, trialId, trialEntry, true, false);

            var betaId = MakeBetaFeatureId(entry.FeatureId.BaseFeatureGeneration);
            var betaEntry = new EnhancementLevelEntry(betaId, entry, string.Format("{0} (Pre-Release Test)", _description));
            MergeEntry(entry, betaId, betaEntry, true, true);
        }

        private void UpdateMaxLevels(EnhancementLevelEntry entry)
        {
            // MXA still needs to have (_max) entries in license so it knows the dev level, using MXA 1 as entry.
            MaxLevel = UpdateMaxLevel(FwRev.MXA1, entry.Level, MaxLevel);

            // An entry with no NPI revision counts toward the trial and beta maximums no matter
            // what the firmware revision is.
            MaxTrialLevel = UpdateMaxLevel(entry.InitialNPI, entry.Level, MaxTrialLevel);

            // Use initial NPI if beta not provided.
            MaxBetaLevel = UpdateMaxLevel(entry.BetaNPI ?? entry.InitialNPI, entry.Level, MaxBetaLevel);
        }

        /// <summary>
        /// Raises the maximum to this level only if the entry has no revision, or its revision is
        /// at or before the running system firmware. For example, with system firmware 5, an entry
        /// with NPI 6 and level 3 leaves the maximum unchanged.
        /// </summary>
        private int UpdateMaxLevel(FwRev npi, int level, int currentMax)
        {
            FwRev currentFw = FwRev.GetSystemFwRev();
            if (npi != null)
            {
                if ((npi.CompareTo(currentFw) <= 0) && (level > currentMax))
                {
                    return level;
                }
            }
            else if (level > currentMax)
            {
                return level;
            }
            return currentMax;
        }

        private void MergeEntry(EnhancementLevelEntry entry, EnhancementFeatureId specialId, EnhancementLevelEntry specialEntry, bool forceInitialNpiCheck, bool isBetaLicense)
        {
            if (!_entries.ContainsKey(specialId))
            {
                _entries.Add(specialId, new EnhancementFeatureEntries(specialEntry, forceInitialNpiCheck, isBetaLicense));
            }
            else
            {
                _entries[specialId].MergeEntry(specialEntry);
            }
        }

        #region Miscellaneous

        /// <summary>
        /// Enhancement feature IDs without the Trial (TRL) or Beta (BETA) as the last part of the feature ID.
        /// As in, without the option base.
        /// </summary>
        public IEnumerable<EnhancementFeatureEntries> EnhancementFeatures
        {
            get
            {
                List<EnhancementFeatureEntries> result = new List<EnhancementFeatureEntries>();
                foreach (EnhancementFeatureEntries entry in _entries.Values)
                {
                    // Leaves out entries with an empty option base as well as the TRL and BETA
                    // variants.
                    if ((!string.IsNullOrEmpty(entry.FeatureId.OptionBase)) &&
                        (entry.FeatureId.OptionBase != "TRL") &&
                        (entry.FeatureId.OptionBase != "BETA"))
                    {
                        result.Add(entry);
                    }
                }
                return result;
            }
        }

        public EnhancementVersionToLevelTable GetLevel(string baseFeatureGeneration, string optionBase = null)
        {
            var key = new EnhancementFeatureId(baseFeatureGeneration, optionBase);
            if (_entries.ContainsKey(key))
            {
                return _entries[key].LevelTable;
            }
            // An unknown feature returns a level table with level 0.
            return new EnhancementVersionToLevelTable("default", 0);
        }

        public EnhancementVersionToLevelTable GetTrialLevel(string baseFeatureGeneration)
        {
            var key = MakeTrialFeatureId(baseFeatureGeneration);
            if (_entries.ContainsKey(key))
            {
                return _entries[key].LevelTable;
            }
            // With no TRL entry for this generation, this falls back to the maximum trial level
            // across all generations.
            return new EnhancementVersionToLevelTable("Trial", MaxTrialLevel);
        }

        public EnhancementVersionToLevelTable GetBetaLevel(string baseFeatureGeneration)
        {
            var key = MakeBetaFeatureId(baseFeatureGeneration);
            if (_entries.ContainsKey(key))
            {
                return _entries[key].LevelTable;
            }
            return new EnhancementVersionToLevelTable("Beta", MaxBetaLevel);
        }

        public override string ToString()
        {
            string maxString = string.Empty;
            if ((MaxBetaLevel == MaxLevel) && (MaxTrialLevel == MaxLevel))
            {
                maxString = string.Format("All={0}", MaxLevel);
            }
            else if (MaxBetaLevel == MaxTrialLevel)
            {
                maxString = string.Format("Trial/Beta={0}/Dev={1}", MaxBetaLevel, MaxLevel);
            }
            else
            {
                maxString = string.Format("Trial={0}/Beta={1}/Dev={2}", MaxTrialLevel, MaxBetaLevel, MaxLevel);
            }
            return string.Format("{0}, Count={1}, Maximums: {2}", _description, _entries.Count, maxString);
        }

        private string LevelToString(int level)
        {
            if (level == int.MaxValue)
            {
                return "Max";
            }
            return level.ToString();
        }
        #endregion

        #region Special Feature IDs

        private EnhancementFeatureId MakeBetaFeatureId(string baseFeatureGeneration)
        {
            return new EnhancementFeatureId(baseFeatureGeneration, "BETA");
        }

        private EnhancementFeatureId MakeTrialFeatureId(string baseFeatureGeneration)
        {
            return new EnhancementFeatureId(baseFeatureGeneration, "TRL");
        }

        #endregion
    }
}
