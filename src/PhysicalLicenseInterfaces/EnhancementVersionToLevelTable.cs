using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Agilent.SA.Utils;

namespace Agilent.SA.PhysicalLicenseInterfaces
{
    /// <summary>
    /// The enhancement level a license version earns. A dated license version ("yyyy.MMdd", see
    /// PhysicalLicenseVersion.VersionStringToDate) earns every level whose firmware revision was
    /// released on or before that date; the highest earned level wins, and DefaultLevel is the
    /// least any version gets. Rows are kept sorted by level.
    /// </summary>
    /// <remarks>
    /// A row's revision is its initial NPI, or its beta NPI for beta licenses. A row without a
    /// revision is earned by every version, and an undated version (DateTime.MinValue) is not
    /// limited by date. Rows added with forceInitialNpiCheck (the trial and beta tables) are also
    /// earned only when the running firmware is at or after their revision, so levels of later
    /// firmware kept in the same table stay out of reach.
    /// </remarks>
    public class EnhancementVersionToLevelTable
    {
        private readonly object _stateLock = new object();
        private readonly SortedList<int, Row> _rows = new SortedList<int, Row>();
        private readonly string _name;
        private int _defaultLevel;

        /// <param name="name">name shown in traces, for example the feature id</param>
        /// <param name="defaultLevel">the level every version gets; int.MaxValue for all levels</param>
        public EnhancementVersionToLevelTable(string name, int defaultLevel)
        {
            _name = name ?? string.Empty;
            _defaultLevel = defaultLevel;
        }

        /// <summary>
        /// Number of level rows.
        /// </summary>
        public int Count
        {
            get
            {
                lock (_stateLock)
                {
                    return _rows.Count;
                }
            }
        }

        /// <summary>
        /// The level every version gets, whatever it earns from the rows.
        /// </summary>
        public int DefaultLevel
        {
            get
            {
                lock (_stateLock)
                {
                    return _defaultLevel;
                }
            }
        }

        /// <summary>
        /// Adds the row for <paramref name="level"/>: the level exists from firmware
        /// <paramref name="initialNPI"/>, for beta licenses from <paramref name="betaNPI"/>
        /// (which defaults to initialNPI). A second row for a level keeps the earlier revisions.
        /// </summary>
        /// <param name="trace">trace the row, and a row above the running firmware</param>
        /// <param name="forceInitialNpiCheck">earned only while the running firmware is at or after the revision</param>
        /// <param name="isBetaLicense">the row is earned by the beta revision</param>
        public void Add(int level, FwRev initialNPI, FwRev betaNPI, bool trace, bool forceInitialNpiCheck, bool isBetaLicense)
        {
            var row = new Row(initialNPI, betaNPI ?? initialNPI, forceInitialNpiCheck, isBetaLicense);
            lock (_stateLock)
            {
                Row old;
                if (_rows.TryGetValue(level, out old))
                {
                    row = Row.Earliest(old, row);
                }
                _rows[level] = row;
            }

            if (trace)
            {
                Trace.WriteLine(string.Format("[{0}] Add level {1}: {2}", _name, LevelToString(level), row), GetType().Name);
                FwRev running = FwRev.GetSystemFwRev();
                FwRev revision = row.Revision;
                if (forceInitialNpiCheck && (revision != null) && (revision.CompareTo(running) > 0))
                {
                    Trace.WriteLine(string.Format("[{0}] level {1} is too high for firmware {2}: it needs {3}{4}",
                        _name, LevelToString(level), running.VersionText, isBetaLicense ? "pre-release " : string.Empty, revision.VersionText),
                        GetType().Name);
                }
            }
        }

        /// <summary>
        /// Merges <paramref name="other"/> into this table: rows of new levels are added, for a
        /// level in both the earlier revisions are kept, and the higher default level is kept.
        /// </summary>
        /// <returns>true when this table changed</returns>
        public bool Merge(EnhancementVersionToLevelTable other, bool trace)
        {
            if ((other == null) || ReferenceEquals(other, this))
            {
                return false;
            }

            int otherDefault;
            KeyValuePair<int, Row>[] otherRows;
            lock (other._stateLock)
            {
                otherDefault = other._defaultLevel;
                otherRows = new KeyValuePair<int, Row>[other._rows.Count];
                int i = 0;
                foreach (var pair in other._rows)
                {
                    otherRows[i++] = pair;
                }
            }

            var changes = new StringBuilder();
            lock (_stateLock)
            {
                if (otherDefault > _defaultLevel)
                {
                    changes.AppendFormat(" default {0} to {1};", LevelToString(_defaultLevel), LevelToString(otherDefault));
                    _defaultLevel = otherDefault;
                }
                foreach (var pair in otherRows)
                {
                    Row old;
                    if (!_rows.TryGetValue(pair.Key, out old))
                    {
                        _rows.Add(pair.Key, pair.Value);
                        changes.AppendFormat(" added level {0}: {1};", LevelToString(pair.Key), pair.Value);
                    }
                    else
                    {
                        Row merged = Row.Earliest(old, pair.Value);
                        if (!merged.Equals(old))
                        {
                            _rows[pair.Key] = merged;
                            changes.AppendFormat(" level {0} from {1} to {2};", LevelToString(pair.Key), old, merged);
                        }
                    }
                }
            }

            if (trace && (changes.Length > 0))
            {
                Trace.WriteLine(string.Format("[{0}] Merge({1}) changed{2}", _name, other._name, changes), GetType().Name);
            }
            return changes.Length > 0;
        }

        /// <summary>
        /// The level a license version earns: the highest level of a row whose revision was
        /// released on or before <paramref name="versionDate"/>, and at least DefaultLevel.
        /// </summary>
        /// <param name="versionDate">the license version as a date; DateTime.MinValue for an undated version</param>
        public int GetLevel(DateTime versionDate)
        {
            FwRev running = null;
            lock (_stateLock)
            {
                int level = _defaultLevel;
                foreach (var pair in _rows)
                {
                    if (pair.Key <= level)
                    {
                        continue;
                    }
                    FwRev revision = pair.Value.Revision;
                    if (revision == null)
                    {
                        level = pair.Key;
                        continue;
                    }
                    if (pair.Value.ForceInitialNpiCheck)
                    {
                        running = running ?? FwRev.GetSystemFwRev();
                        if (revision.CompareTo(running) > 0)
                        {
                            continue;
                        }
                    }
                    if ((versionDate == DateTime.MinValue) || (versionDate.Date >= revision.ReleaseDate.Date))
                    {
                        level = pair.Key;
                    }
                }
                return level;
            }
        }

        /// <summary>
        /// The default level and each row, for example "0; 1 from A.05.50; 2 from A.10.00 (beta A.09.80)";
        /// just the level when there are no rows, "Max" for int.MaxValue.
        /// </summary>
        public string GetLevelSummary()
        {
            lock (_stateLock)
            {
                var sb = new StringBuilder(LevelToString(_defaultLevel));
                foreach (var pair in _rows)
                {
                    sb.AppendFormat("; {0} {1}", LevelToString(pair.Key), pair.Value);
                }
                return sb.ToString();
            }
        }

        /// <returns>"name: summary"</returns>
        public override string ToString()
        {
            return string.Format("{0}: {1}", _name, GetLevelSummary());
        }

        private static string LevelToString(int level)
        {
            return level == int.MaxValue ? "Max" : level.ToString();
        }

        /// <summary>
        /// The revisions of one level and how they are checked.
        /// </summary>
        private sealed class Row
        {
            public Row(FwRev initialNPI, FwRev betaNPI, bool forceInitialNpiCheck, bool isBetaLicense)
            {
                InitialNPI = initialNPI;
                BetaNPI = betaNPI;
                ForceInitialNpiCheck = forceInitialNpiCheck;
                IsBetaLicense = isBetaLicense;
            }

            public FwRev InitialNPI { get; private set; }
            public FwRev BetaNPI { get; private set; }
            public bool ForceInitialNpiCheck { get; private set; }
            public bool IsBetaLicense { get; private set; }

            /// <summary>
            /// The revision that earns the level: the beta one for beta licenses.
            /// </summary>
            public FwRev Revision
            {
                get { return IsBetaLicense ? (BetaNPI ?? InitialNPI) : InitialNPI; }
            }

            /// <summary>
            /// The row that is earned at least as easily as both: the earlier revisions (no
            /// revision counts as earliest), the firmware check only if both have it, the beta
            /// revision if either uses it.
            /// </summary>
            public static Row Earliest(Row a, Row b)
            {
                return new Row(Earlier(a.InitialNPI, b.InitialNPI), Earlier(a.BetaNPI, b.BetaNPI),
                    a.ForceInitialNpiCheck && b.ForceInitialNpiCheck, a.IsBetaLicense || b.IsBetaLicense);
            }

            private static FwRev Earlier(FwRev a, FwRev b)
            {
                if ((a == null) || (b == null))
                {
                    return null;
                }
                return a.CompareTo(b) <= 0 ? a : b;
            }

            public override bool Equals(object obj)
            {
                var other = obj as Row;
                return (other != null) && SameRevision(InitialNPI, other.InitialNPI) && SameRevision(BetaNPI, other.BetaNPI) &&
                    (ForceInitialNpiCheck == other.ForceInitialNpiCheck) && (IsBetaLicense == other.IsBetaLicense);
            }

            public override int GetHashCode()
            {
                return (InitialNPI == null ? 0 : InitialNPI.VersionText.GetHashCode()) ^ (ForceInitialNpiCheck ? 1 : 0) ^ (IsBetaLicense ? 2 : 0);
            }

            private static bool SameRevision(FwRev a, FwRev b)
            {
                return (a == null) ? (b == null) : ((b != null) && (a.CompareTo(b) == 0));
            }

            /// <summary>
            /// For example "from A.10.00 (beta A.09.80)", "from any", plus ", FW-checked".
            /// </summary>
            public override string ToString()
            {
                var sb = new StringBuilder("from ");
                sb.Append(InitialNPI == null ? "any" : InitialNPI.VersionText);
                if ((BetaNPI != null) && !SameRevision(BetaNPI, InitialNPI))
                {
                    sb.AppendFormat(" (beta {0})", BetaNPI.VersionText);
                }
                if (IsBetaLicense)
                {
                    sb.Append(", beta");
                }
                if (ForceInitialNpiCheck)
                {
                    sb.Append(", FW-checked");
                }
                return sb.ToString();
            }
        }
    }
}
