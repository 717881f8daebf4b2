//====================
// USINGS
//====================
using System;

using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.Utils;

namespace Agilent.SA.LogicalLicenses
{
    //====================
    // CLASS: PhysToLogicalLicMapInfo<T>
    //====================
    /// <summary>
    /// Maintains matched physical license information for -a- specific inherited licensed feature type(s).
    /// </summary>
    public abstract class PhysToLogicalLicMapInfo<T> where T : struct, IConvertible
    {
        /// <summary>License handler for this license.</summary>
        protected static ILicenseHandler m_licenseHandler = null;

        #region Class Members

        /// <summary>
        /// Whether a match for a physical license for the parameters has been found.
        /// </summary>
        public bool Found = false;

        /// <summary>
        /// Version of physical license feature (as double).
        /// </summary>
        public double Version = 0;

        /// <summary>
        /// Physical license match criteria to compare physical licenses against.
        /// </summary>
        public PhysLicenseMatchCriteria MatchCriteria { get; private set; }

        /// <summary>
        /// Licensed feature type (usually an application constant to represent a psychical license option)
        /// </summary>
        /// <remarks>(e.g. POU_CNA, LIIP, CLFP, etc.).</remarks>
        public T Type { get; private set; }
        #endregion

        #region Initialization
        /// <summary>
        /// Initializes a new instance of the PhysToLogicalLicMapInfo class.
        /// </summary>
        /// <param name="matchCriteria">Physical license match criteria to compare physical licenses against.</param>
        /// <param name="found">Whether a match for a physical license for the parameters has been found.</param>
        /// <param name="version">Version of physical license feature (as double).</param>
        /// <param name="type">Licensed feature type (usually an application constant to represent a psychical license option) (e.g. POU_CNA, LIIP, CLFP, etc.).</param>
        protected PhysToLogicalLicMapInfo(PhysLicenseMatchCriteria matchCriteria, Boolean found, double version, T type)
        {
            // The handler is static and shared by every instance of the same T; it is fetched once
            // by the first constructor and reused after that.
            if (m_licenseHandler == null)
            {
                m_licenseHandler = LicenseHandlerHelper.GetLicenseHandler();
            }
            MatchCriteria = matchCriteria;
            Found = found;
            Version = version;
            Type = type;
        }

        #endregion

        #region Public methods
        /// <summary>
        /// Evaluate physical license, in context with this specific instance.
        /// </summary>
        /// <param name="physicalLicenseInfo">Physical license to consider.</param>
        /// <returns>True if the evaluation found match criteria to produce/update the value, otherwise false.</returns>
        public bool EvaluatePhysicalLicense(IPhysicalLicenseInfo physicalLicenseInfo)
        {
            // Inactive licenses are skipped before matching, so they never set Found or raise
            // Version.
            if (physicalLicenseInfo.State != PhysicalLicenseState.Active)
            {
                return false;
            }
            // Earlier values are kept so the trace below can tell a first match, an update and a
            // repeat apart.
            var foundBefore = Found;
            var versionBefore = Version;
            if (IsMatch(physicalLicenseInfo))
            {
                Found = true;
                // Version only ever rises during a cycle; the highest version among all matching
                // keys wins until Reset.
                if (physicalLicenseInfo.Key.VersionAsDouble > Version)
                {
                    Version = physicalLicenseInfo.Key.VersionAsDouble;
                }

                // Verbose tracing logs every match; info tracing logs only when Found or Version
                // actually changed.
                if ((LogicalLicenseBase.DebugSwitch.TraceVerbose) ||
                    (LogicalLicenseBase.DebugSwitch.TraceInfo && ((foundBefore != Found) || (versionBefore != Version))))
                {
                    // Date-style versions such as 2023.0615 are above 2000 and get four decimals;
                    // small versions such as 1.5 print as 1.500.
                    var format = Version > 2000.0 ? "0000.0000" : "0.000";
                    string matchKind = foundBefore ? "updated" : "first";
                    if (foundBefore && (versionBefore == Version))
                    {
                        matchKind = "another"; // (e.g., special group license including part of another)
                    }
                    System.Diagnostics.Trace.WriteLine(string.Format("[{0}].EvaluatePhysicalLicense('{1}', '{2}') found {3} match, Version={4}",
                                             TypeToString(),
                                             MatchCriteria.ToString(),
                                             physicalLicenseInfo.Key.ToString(),
                                             matchKind, Version.ToString(format)),
                                             LogicalLicenseBase.DebugSwitch.DisplayName);
                }

                // Returns true on any match, even when the version did not rise.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resets the properties (for new evaluation cycle).
        /// </summary>
        public void Reset()
        {
            // Must be called before each new evaluation cycle; otherwise stale Found and Version
            // values from removed licenses remain.
            Found = false;
            Version = 0.0;
        }

        /// <summary>
        /// Whether physical license matches object's physical license match criteria.
        /// </summary>
        /// <param name="physicalLicenseInfo">Physical license to test for match.</param>
        /// <returns>True if match, otherwise false.</returns>
        public virtual bool IsMatch(IPhysicalLicenseInfo physicalLicenseInfo)
        {
            return MatchCriteria.IsMatch(physicalLicenseInfo);
        }

        /// <summary>
        /// Produces string for 'Type' object.
        /// </summary>
        public string TypeToString()
        {
            // Flag enum values print as "A, B"; replacing the separator gives "A|B" so the text
            // stays compact in trace output.
            return Type.GetType().Name + "." + Type.ToString().Replace(", ", "|");
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        public override string ToString()
        {
            // Same version format rule as the trace in EvaluatePhysicalLicense.
            var format = Version > 2000.0 ? "0000.0000" : "0.000";
            return string.Format("{0}, Match='{1}', Found={2}, Ver={3}", TypeToString(), MatchCriteria.ToString(), Found, Version.ToString(format));
        }
        #endregion
    }

    //====================
    // CLASS: PhysToLogicalLicMapInfoOption
    //====================
    /// <summary>
    /// Maintains matched physical license information for -a- specific inherited licensed feature type(s).
    /// </summary>
    public class PhysToLogicalLicMapInfoOption<T> : PhysToLogicalLicMapInfo<T> where T : struct, IConvertible
    {
        #region Public methods

        /// <summary>
        /// Initializes a new instance of the PhysToLogicalLicMapInfoOption class.
        /// </summary>
        /// <param name="matchCriteria">Physical license match criteria to compare physical licenses against.</param>
        /// <param name="found">Whether a match for a physical license for the parameters has been found.</param>
        /// <param name="version">Version of physical license feature (as double).</param>
        /// <param name="type">Licensed feature type (usually an application constant to represent a psychical license option) (e.g. POU_CNA, LIIP, CLFP, etc.).</param>
        public PhysToLogicalLicMapInfoOption(PhysLicenseMatchCriteria matchCriteria, Boolean found, double version, T type) : base(matchCriteria, found, version, type)
        {
        }



        #endregion
    }

    //====================
    // CLASS: PhysToLogicalLicMapInfoEnhLevel
    //====================
    /// <summary>
    /// Maintains matched physical license information for -a- specific inherited licensed feature type(s). Includes enhancement level.
    /// <remarks>The member MatchCriteria always matches EnhancementLevel.</remarks>
    /// </summary>
    public class PhysToLogicalLicMapInfoEnhLevel<T> : PhysToLogicalLicMapInfo<T> where T : struct, IConvertible
    {
        #region Class Members

        /// <summary>
        /// Enhancement level value for this feature
        /// <remarks>This is a read-only getter property, because it is always equal to the MatchCriteria.EnhancementLevel value;</remarks>
        /// </summary>
        public int EnhancementLevel { get { return ((PhysLicEnhancementLevelCriteria)MatchCriteria).EnhancementLevel; } }

        /// <summary>
        /// FirmwareVersionIdentifier representing firmware release (NPI) where feature is enabled by this license.
        /// </summary>
        public FirmwareVersionIdentifier InitialNPI { get; private set; }
        #endregion

        #region Public methods

        /// <summary>
        /// Initializes a new instance of the PhysToLogicalLicMapInfoEnhLevel class.
        /// </summary>
        /// <param name="matchCriteria">Physical license match criteria to compare physical licenses against.</param>
        /// <param name="found">Whether a match for a physical license for the parameters has been found.</param>
        /// <param name="version">Version of physical license feature (as double).</param>
        /// <param name="type">Licensed feature type (usually an application constant to represent a psychical license option) (e.g. POU_CNA, LIIP, CLFP, etc.).</param>
        /// <param name="initialNPI">NPI specifier indicating which firmware release the initial release of the feature occurred (e.g. "A.05.50"). If null, uses the Logical License (actually, it's Enable Key) attributes.</param>
        public PhysToLogicalLicMapInfoEnhLevel(PhysLicEnhancementLevelCriteria matchCriteria, Boolean found, double version, T type, FirmwareVersionIdentifier initialNPI = null) : base(matchCriteria, found, version, type)
        {
            // Level 0 or below is rejected in debug builds; the enhancement-level criterion needs
            // a positive minimum.
            AssertUtil.DebugAssert(GetType().Name + " constructor", matchCriteria.EnhancementLevel > 0, "Enhancement level must be greater than 0!", "", null);
            // First, if optional version number argument is not supplied, fetch version number from "LogicalLicenseInterfaces.InitialReleaseAttribute.GetBetaRelease" (uses attribute data for enumerations)
            // the enumeration tyoe T
            if (initialNPI == null && typeof(T).IsEnum)
            {
                // Boxing through object is required because a generic struct T cannot be cast to
                // Enum directly.
                var e = (Enum)(object)type;
                initialNPI = LogicalLicenseInterfaces.InitialReleaseAttribute.GetBetaRelease(e);
            }
            // After the attribute lookup, InitialNPI must be set; IsMatch dereferences it when a
            // license handler exists.
            AssertUtil.DebugAssert(GetType().Name + " constructor", initialNPI != null, string.Format("Must specify an initialNPI when {0} does not have an InitialReleaseAttribute", type), "", null);
            // InitialNPI stays fixed for the instance and is compared against the running firmware
            // version on every match.
            InitialNPI = initialNPI;
        }

        /// <summary>
        /// Whether physical license matches object's physical license match criteria.
        /// <remarks>This derived method overrides base-class method. This class adds to the match criteria regarding enhancement level and whether the firmware version is greater than the initial firmware revision for the feature (InitialNPI).</remarks>
        /// </summary>
        /// <param name="physicalLicenseInfo">Physical license to test for match.</param>
        /// <returns>True if match, otherwise false.</returns>
        public override bool IsMatch(IPhysicalLicenseInfo physicalLicenseInfo)
        {
            var baseMatch = base.IsMatch(physicalLicenseInfo);
            if (baseMatch)
            {
                // When the running firmware is older than the release that introduced this
                // feature, a higher-level license no longer suffices.
                if ((m_licenseHandler != null) && (InitialNPI.CompareTo(m_licenseHandler.FwVersion) > 0))
                {
                    // With older firmware, only an exact level match enables the feature; for
                    // example, a level 3 key does not enable a level 2 feature first released
                    // later.
                    baseMatch = physicalLicenseInfo.EnhancementLevel == EnhancementLevel;
                    // Logged only before any match, so the rejection note appears once per cycle
                    // rather than for every key.
                    if (LogicalLicenseBase.DebugSwitch.TraceVerbose && (physicalLicenseInfo.EnhancementLevel > EnhancementLevel) && !Found)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format("[{0}].IsMatch('{1}:{2}') FwVer={3}; {1} won't enable {0} until {4}, returning false",
                                                    TypeToString(),
                                                    physicalLicenseInfo.Feature,
                                                    physicalLicenseInfo.Version,
                                                    m_licenseHandler.FwVersion,
                                                    InitialNPI.ToString()),
                                                    LogicalLicenseBase.DebugSwitch.DisplayName);
                    }
                }
            }
            return baseMatch;
        }
        #endregion
    }
}
