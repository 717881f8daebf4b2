using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Agilent.SA.Utils;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.LicenseHandlerInterfaces;

namespace Agilent.SA.PhysicalLicenses
{
    /// <summary>
    /// Base class for classes that provide a list of physical licenses, i.e. 
    /// all of the features that are handled by the Physical License infrastructure.
    /// </summary>
    public abstract class PhysicalLicenseFactoryBase : IPhysicalLicenseFactory
    {
        /// <summary>
        /// Version string given to every feature that has no version of its own, such as bundles,
        /// the implicit model bundle and the common GP/VSA features.
        /// </summary>
        protected const string Version_1_000 = "1.000";
        /// <summary>
        /// Matches any version; the EOS generation features are registered with it instead of a
        /// caller-supplied version.
        /// </summary>
        protected const string VersionWildcard = "*";

        /// <summary>
        /// Called from the base constructor, so an override runs before the derived type's own
        /// constructor body and fields set there are not yet assigned.
        /// </summary>
        protected abstract void PopulateLicenseList();

        #region members

        /// <summary>
        /// Static, so one switch controls the trace output of every factory instance.
        /// </summary>
        private static TraceSwitch m_debug = new DiagTraceSwitch("PhysicalLicenseFactory", "Control debug output from PhysicalLicenseFactory instances");
        /// <summary>
        /// Static and never reset, so the common GP/VSA features go into the list of the first
        /// factory that asks for them and are skipped for every later instance in the process.
        /// </summary>
        private static bool m_gpVsaCommonOptionsAdded = false;
        /// <summary>
        /// Shared by all factories; filled once from the license handler by the first constructor
        /// that finds it empty.
        /// </summary>
        private static string m_modelNumber = String.Empty;
        /// <summary>
        /// Filled only during construction through PopulateLicenseList and the Add helpers;
        /// duplicates are not rejected.
        /// </summary>
        protected List<PhysicalLicenseCreationInfo> m_createInfoList;
        /// <summary>
        /// Base numbers (text before the first '-') that already have a -TRL entry, so each base
        /// gets at most one trial entry from the helpers.
        /// </summary>
        private SortedSet<string> m_baseFeatureWithTrialOption;
        /// <summary>
        /// Same as the trial set, for -BETA entries.
        /// </summary>
        private SortedSet<string> m_baseFeatureWithBetaOption;

        #endregion

        #region properties

        public static TraceSwitch DebugSwitch
        {
            get { return m_debug; }
        }

        public static string ModelNumber
        {
            get { return m_modelNumber; }

            #region this setter is only intended for use by code provided in the CCL build environment.
            // Only callers signed with the matching strong-name key may set the model number; the
            // demand is made when the setter is called.
            [System.Security.Permissions.StrongNameIdentityPermissionAttribute( System.Security.Permissions.SecurityAction.Demand,
                PublicKey="002400000480000094000000060200000024000052534131000400000100010009CC3AB8C381230F123E1F483D3AC8483AB6755F7DA0B0567F88450FF10CB8" +
                    "BC9F77A7755C624CE3A0D7298CE6ABE2B63E0F2A05B6FBEAA719850978599F0" +
                    "C3D9854E51DDD8D91C954DB1EAE2C3A172F8598E4F7C91AC36B55619A0DABDD" +
                    "3C2615E93E98306634960D5FE11D09E0C7658A82F6C7423988896C6990B4E1C" +
                    "BDAA8" )]
            #endregion
            set { m_modelNumber = value; }
        }
        #endregion

        #region construction

        /// <summary>
        /// Order matters: the collections must exist and the model number must be known before the
        /// derived type populates the list.
        /// </summary>
        public PhysicalLicenseFactoryBase()
        {
            m_createInfoList = new List<PhysicalLicenseCreationInfo>();
            m_baseFeatureWithTrialOption = new SortedSet<string>();
            m_baseFeatureWithBetaOption = new SortedSet<string>();

            // Only the first factory asks the license handler; later ones reuse the cached static
            // value.
            if ( string.IsNullOrEmpty( m_modelNumber ) )
            {
                m_modelNumber = LicenseHandlerInterfaces.LicenseHandlerHelper.GetLicenseHandler().GetModelNumber(); 
                
            }

            //
            // Allow derived type to populate the list
            //
            PopulateLicenseList();

            // Sorting happens only when verbose tracing is on, so the order of LicenseList depends
            // on the trace setting.
            if ( DebugSwitch.TraceVerbose == true )
            {
                m_createInfoList.Sort();

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat( "Created {0} and loaded with:", GetType().Name );
                foreach ( PhysicalLicenseCreationInfo ci in m_createInfoList )
                {
                    sb.Append( "\n      " );
                    sb.Append( ci.StateSummary );
                }
                Trace.WriteLine( sb.ToString(), DebugSwitch.DisplayName );
            }
        }
        #endregion

        #region protected override helpers


        /// <summary>
        /// Static, so turning the filter off in one derived type turns it off for every factory in
        /// the process.
        /// </summary>
        static private bool _predefinedFilterEnabled = true;
        /// <summary>
        /// Allow a derived type to disable/enable predefined filter
        /// </summary>
        protected static bool PredefinedFilterEnabled
        {
            get
            {
                return _predefinedFilterEnabled;
            }
            set
            {
                _predefinedFilterEnabled = value;
            }
        }

        /// <summary>
        /// Main access to the set of physical licenses that this type supports.
        /// For this "standard" creation method, the order in the returned array 
        /// is not specified.
        /// </summary>
        public IPhysicalLicenseCreationInfo[] LicenseList
        {
            get
            {
                // Returns a new array on each call, so callers cannot change the internal list
                // through it.
                return m_createInfoList.ToArray();
            }
        }

        //
        // Main access to the set of physical licenses that this type supports.  
        //
        public virtual IPhysicalLicense CreatePhysicalLicense( ILicenseHandler licenseHandler, IPhysicalLicenseCreationInfo createInfo, IModelPhysicalLicenseFactory modelFactory, string fwVersion, string installedLicenseVersion )
        {
            // Bundles need the model factory and firmware version to resolve their members; every
            // other entry builds itself.
            if ( createInfo is PhysicalLicenseBundleCreateInfo )
            {
                return new PhysicalLicenseBundle( licenseHandler, (PhysicalLicenseBundleCreateInfo)createInfo, modelFactory, fwVersion, installedLicenseVersion );
            }
            else
            {
                return createInfo.CreateInstance( licenseHandler, installedLicenseVersion );
            }
        }

        #region population methods


        /// <summary>
        /// Physical license creation helper. This is the dominate helper
        /// and as such is specified in full.
        /// </summary>
        protected void AddFeature( PhysicalLicenseCreationInfo createInfo )
        {
            // Entries not available on this OS are dropped, not stored, so LicenseList and the
            // trial and beta sets never see them.
            if ( createInfo.AvailableOnThisOS == false )
            {
                if ( DebugSwitch.TraceVerbose == true )
                {
                    Trace.WriteLine( string.Format( "AddModelBasedFeature() filtering out '{0}' as not available on OS {1}", createInfo.ToLongString( true, false, true ), PhysicalLicenseEnumUtil.CurrentOS ), GetType().Name );
                }
            }
            else
            {
                //
                // Add to what we will return as a list
                //
                m_createInfoList.Add( createInfo );

                //
                // Keep track of the base features without options but with special suffixes (e.g. TRL and BETA)
                //
                if ( createInfo.Feature.EndsWith( "-TRL" ) )
                {
                    string baseFeature = GetFeatureBaseOnly( createInfo.Feature );
                    if ( !m_baseFeatureWithTrialOption.Contains( baseFeature ) )
                    {
                        m_baseFeatureWithTrialOption.Add( baseFeature );
                    }
                }
                if ( createInfo.Feature.EndsWith( "-BETA" ) )
                {
                    string baseFeature = GetFeatureBaseOnly( createInfo.Feature );
                    if ( !m_baseFeatureWithBetaOption.Contains( baseFeature ) )
                    {
                        m_baseFeatureWithBetaOption.Add( baseFeature );
                    }
                }
            }
        }

        /// <summary>
        /// Physical license creation helper
        /// </summary>
        protected void AddFeature( string feature, string version, string description, EnablesUiType enablesUI = EnablesUiType.None, PhysicalLicenseOS requiredOS = PhysicalLicenseOS.All, int enhancementLevel = 0 )
        {
            // The table name records feature, version and level; for example "815A", "1.000" and
            // level 2 give "815A:1.000=2".
            AddFeature( new PhysicalLicenseCreationInfo(feature, version, description, enablesUI, requiredOS,
                new EnhancementVersionToLevelTable( String.Format( "{0}:{1}={2}", feature, version, enhancementLevel ), enhancementLevel ) ) );
        }
        
        protected void AddFeature(string feature, string version, string description, EnhancementVersionToLevelTable enhancementLevel, EnablesUiType enablesUI = EnablesUiType.None, PhysicalLicenseOS requiredOS = PhysicalLicenseOS.All)
        {
            AddFeature(new PhysicalLicenseCreationInfo(feature, version, description, enablesUI, requiredOS, enhancementLevel));
        }

        /// <summary>
        /// Returns true if the feature is in the list and available on this OS
        /// </summary>
        public bool LicenseListContainsFeature( string feature )
        {
            foreach( PhysicalLicenseCreationInfo pli in m_createInfoList )
            {
                // AddFeature already drops entries for other OSes, but the OS check here also
                // covers entries added straight to the list.
                if ( pli.AvailableOnThisOS == true )
                {
                    if ( pli.Feature == feature )
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Add feature with known application prefix
        /// </summary>
        protected void AddModelBasedFeature( string baseFeatureNumber, string baseDescription, string version,  EnablesUiType enablesUI, PhysicalLicenseOS requiredOS = PhysicalLicenseOS.All )
        {
            // The OS check is made once here, so each prefixed copy is added as available on every
            // OS.
            if ( AvailableOnCurrentOS( requiredOS ) == false )
            {
                if ( DebugSwitch.TraceVerbose == true )
                {
                    Trace.WriteLine( string.Format( "AddModelBasedFeature() filtering out {0}:{1}[{2}] as not available on OS {3}", baseFeatureNumber, version, requiredOS, PhysicalLicenseEnumUtil.CurrentOS), GetType().Name );
                }
            }
            else
            {
                foreach( string prefix in PhysLicNamingConventions.ModelApplicationPrefixList )
                {
                    AddFeature(prefix + baseFeatureNumber, version, baseDescription, enablesUI, PhysicalLicenseOS.All, 0);
                }
            }
        }
        
        ///
        /// Caller is requesting common suffixes and helpful trial and beta suffixes. 
        ///
        protected void AddFeatureWithOptionCombos( string baseFeature, string baseDescription, string version
            , EnablesUiType enablesUI = EnablesUiType.None, PhysicalLicenseOS requiredOS = PhysicalLicenseOS.All
            , EnhancementVersionToLevelTable enhancementLevel = null, EnhancementVersionToLevelTable trialLevel = null, EnhancementVersionToLevelTable betaLevel = null
            , int defaultTrialBetaLevel = int.MaxValue )
        {
            // Unlike AddFeature, this path checks the OS up front and then writes straight to the
            // list.
            if( !AvailableOnCurrentOS( requiredOS ) )
            {
                if( DebugSwitch.TraceVerbose )
                {
                    Trace.WriteLine( string.Format( "AddFeatureWithOptionCombos() filtering out {0}:{1}[{2}] as not available on OS {3}", baseFeature, version, requiredOS, PhysicalLicenseEnumUtil.CurrentOS ), GetType().Name );
                }
                return;
            }

            //
            // Standard options add
            //
            foreach ( PhysLicNamingConventions.StdOptionSuffixEntry entry in PhysLicNamingConventions.StdSuffixList )
            {
                // For example "815A-PNA" plus each standard suffix gives one entry per suffix, all
                // sharing the same enhancement level.
                string number = baseFeature + entry.Suffix;
                // Unless predefined list filtering has been done, there 
                // is no way of knowing if the predefined suffix is meant to be viable, 
                // so PassesPredefinedFilter will always return true in that case!
                if ( PassesPredefinedFilter( number ) )
                {
                    m_createInfoList.Add( new PhysicalLicenseCreationInfo( number, version, baseDescription, entry.Description, enablesUI, requiredOS, enhancementLevel ) );
                }
            }

            //
            // Additional suffix-specific handling
            //
            string baseNumberOnly = GetFeatureBaseOnly( baseFeature );

            // GetFeatureBaseOnly returns empty when there is no '-' or it is the first character;
            // such features get no trial or beta entries.
            if ( string.IsNullOrEmpty( baseNumberOnly ) == false )
            {
                // Trial versions only get a "reasonable" level, their reason
                // being strictly for a non-production visitation and
                // not because this is the lowest level for entitling
                // a product
                if ( !m_baseFeatureWithTrialOption.Contains( baseNumberOnly ) )
                {
                    // For example "815A-PNA" gives "815A-TRL".
                    string numberWithSuffix = baseNumberOnly + "-TRL";
                    // Predefined list filtering may or may not have been done,
                    // so we may or may not be trying to create a new entitlement!
                    if ( PassesPredefinedFilter( numberWithSuffix ) )
                    {
                        // Trial levels default to defaultTrialBetaLevel, which is int.MaxValue
                        // unless the caller passes a lower value.
                        if ( trialLevel == null )
                        {
                            trialLevel = new EnhancementVersionToLevelTable( "Max", defaultTrialBetaLevel );
                        }
                        // Trial entries are marked as available on every OS whatever requiredOS
                        // is.
                        m_createInfoList.Add( new PhysicalLicenseCreationInfo( numberWithSuffix, version, baseDescription, " (Trial)", EnablesUiType.SpecialLicenseCase, PhysicalLicenseOS.All, trialLevel ) );
                        // After this, later option combos sharing the same base add no second
                        // trial entry, so the first caller's level and description win.
                        m_baseFeatureWithTrialOption.Add( baseNumberOnly );
                    }
                }
                if ( !m_baseFeatureWithBetaOption.Contains( baseNumberOnly ) )
                {
                    string numberWithSuffix = baseNumberOnly + "-BETA";
                    // Predefined list filtering may or may not have been done,
                    // so we may or may not be trying to create a new entitlement!
                    if ( PassesPredefinedFilter( numberWithSuffix ) )
                    {
                        if ( betaLevel == null )
                        {
                            betaLevel = new EnhancementVersionToLevelTable( "Max", defaultTrialBetaLevel );
                        }
                        m_createInfoList.Add( new PhysicalLicenseCreationInfo( numberWithSuffix, version, baseDescription, " (Pre-Release Test)", EnablesUiType.SpecialLicenseCase, PhysicalLicenseOS.All, betaLevel ) );
                        // Same rule as the trial entry: the first caller for a base decides its
                        // beta level and description.
                        m_baseFeatureWithBetaOption.Add( baseNumberOnly );
                    }
                }
            }
        }
        
        /// <summary>
        /// Same as AddFeatureWithOptionCombos except that the known model prefixes
        /// are added too.
        /// </summary>
        protected void AddModelBasedFeatureWithOptionCombos( string baseFeatureNumber, string baseDescription, string version
            , EnablesUiType enablesUI, PhysicalLicenseOS requiredOS = PhysicalLicenseOS.All
            , EnhancementVersionToLevelTable enhancementLevel = null, EnhancementVersionToLevelTable trialLevel = null, EnhancementVersionToLevelTable betaLevel = null
            , int defaultTrialBetaLevel = int.MaxValue )
        {
            if( !AvailableOnCurrentOS( requiredOS ) )
            {
                if( DebugSwitch.TraceVerbose )
                {
                    Trace.WriteLine( string.Format( "AddModelBasedFeatureWithOptionCombos() filtering out {0}:{1}[{2}] as not available on OS {3}", baseFeatureNumber, version, requiredOS, PhysicalLicenseEnumUtil.CurrentOS ), GetType().Name );
                }
            }
            else
            {
                // Each prefix adds its own trial and beta entries, because the prefixed base
                // numbers are different.
                foreach( string modelPrefix in PhysLicNamingConventions.ModelApplicationPrefixList )
                {
                    AddFeatureWithOptionCombos( modelPrefix + baseFeatureNumber, baseDescription, version, enablesUI, requiredOS
                        , enhancementLevel, trialLevel, betaLevel, defaultTrialBetaLevel );
                }
            }
        }

        /// <summary>
        /// Multi-tier applications: Define those enhancement level dependent
        /// features across generation levels according to the
        /// standard names.
        /// 
        /// The set of generation suffixes to fill out are defined by the
        /// featureSuffixList.
        /// </summary>
        /// <param name="baseNumberOnly">Number only, no letter extensions (e.g. "815")</param>
        /// <param name="optionBase">This is the option id for the base description which applies to all tiers (e.g. "PNA")</param>
        /// <param name="baseDescription">Tier-agnostic variable description for this option that shows up in Detail View (e.g. "Power Amplifier Measurements UI")</param>
        /// <param name="enhancementInfo">details tier-level specific enhancement level per enhancement level.
        /// This is still allowed to be null.</param>
        /// <param name="version">CCL API version</param>
        /// <param name="featureSuffixList">Generation suffixes to support.
        /// 
        /// Default is the standard A, B, C generation set.</param>
        /// <param name="defaultTrialBetaLevel">If no trial provided, this is the level value to use (Int32.MaxValue by default).</param>
        protected void AddModelBasedMulitTierFeatureWithOptionCombos(
            string baseNumberOnly, string optionBase, string baseDescription
            , string version
            , EnhancementInfo enhancementInfo
            , IEnumerable<PhysLicNamingConventions.GenerationEntry> featureSuffixList = null
            , int defaultTrialBetaLevel = int.MaxValue )
        {
            // A null list means the standard A, B, C generation set.
            if( featureSuffixList == null )
            {
                featureSuffixList = PhysLicNamingConventions.GenerationABCSet;
            }

            foreach( PhysLicNamingConventions.GenerationEntry gen in featureSuffixList )
            {
                EnhancementVersionToLevelTable level = null, trialLevel = null, betaLevel = null;
                if( enhancementInfo != null )
                {
                    // Each generation looks up its own level, trial level and beta level; with
                    // null enhancementInfo all three stay null and the trial and beta levels fall
                    // back to defaultTrialBetaLevel.
                    level = enhancementInfo.GetLevel( gen.Generation, null );
                    trialLevel = enhancementInfo.GetTrialLevel( gen.Generation );
                    betaLevel = enhancementInfo.GetBetaLevel( gen.Generation );
                }

                // For example "815", generation "A" and option "PNA" give "815A-PNA".
                string number = string.Format( "{0}{1}-{2}", baseNumberOnly, gen.Generation, optionBase );
                AddModelBasedFeatureWithOptionCombos( number, baseDescription
                    , version
                    , gen.EnablesUI, gen.RequiredOS
                    , level, trialLevel, betaLevel
                    , defaultTrialBetaLevel);
            }
        }

        /// <summary>
        /// Model-dependent features defined across generations, without a tier.
        /// </summary>
        /// <param name="featureSuffixList">Generation suffixes to support.
        /// 
        /// Default is the standard D, E generation set.
        /// </param>
        protected void AddModelBasedEosVersionFeatureWithOptionCombos( string baseNumberOnly, string baseDescription
            , EnhancementInfo enhancementInfo
            , IEnumerable<PhysLicNamingConventions.GenerationEntry> featureSuffixList = null
            , int defaultTrialBetaLevel = int.MaxValue )
        {
            // An empty tier leads AddModelBasedEosVersTierFeatWithOptCombos to use tier "0" for
            // every hardware access key that is not empty.
            AddModelBasedEosVersTierFeatWithOptCombos( baseNumberOnly, baseDescription, string.Empty, enhancementInfo, featureSuffixList, defaultTrialBetaLevel );
        }

        /// <summary>
        /// Model-dependent features defined across generations and
        /// hardware access entries for the given tier.
        /// </summary>
        /// <param name="featureSuffixList">Generation suffixes to support.
        /// 
        /// Default is the standard D, E generation set.
        /// </param>
        protected void AddModelBasedEosVersTierFeatWithOptCombos( string baseNumberOnly, string baseDescription
            , string tier
            , EnhancementInfo enhancementInfo
            , IEnumerable<PhysLicNamingConventions.GenerationEntry> featureSuffixList = null
            , int defaultTrialBetaLevel = int.MaxValue)
        {
            // A null list means the standard D, E generation set.
            if( featureSuffixList == null )
            {
                featureSuffixList = PhysLicNamingConventions.GenerationStdDESet;
            }
            foreach( PhysLicNamingConventions.GenerationEntry gen in featureSuffixList )
            {
                EnhancementVersionToLevelTable level = null, trialLevel = null, betaLevel = null;
                if( enhancementInfo != null )
                {
                    level = enhancementInfo.GetLevel( gen.Generation, null );
                    trialLevel = enhancementInfo.GetTrialLevel( gen.Generation );
                    betaLevel = enhancementInfo.GetBetaLevel( gen.Generation );
                }
                foreach ( PhysLicNamingConventions.HwAccessAllowedEntry hwAccessEntry in PhysLicNamingConventions.ModelHwAccessAllowedList )
                {
                    string actualTier = tier;
                    // A tier is only put in the number when there is a hardware access key; with
                    // an empty key and empty tier the number is base plus generation alone.
                    if ( string.IsNullOrEmpty( actualTier ) && !string.IsNullOrEmpty( hwAccessEntry.Key ) )
                    {
                        actualTier = "0";
                    }
                    // For example base "815", key "H", tier "0" and generation "D" give
                    // "815H0D-1".
                    string number = string.Format( "{0}{1}{2}{3}-1", baseNumberOnly,
                        hwAccessEntry.Key,
                        actualTier, gen.Generation );
                    // The version is always the wildcard here; the description is the same for
                    // every key and generation.
                    AddModelBasedFeatureWithOptionCombos( number, baseDescription
                        , VersionWildcard
                        , gen.EnablesUI, gen.RequiredOS
                        , level, trialLevel, betaLevel
                        , defaultTrialBetaLevel );
                }
            }

        }

        /// <summary>
        /// Adds the model-based features for each enhancement feature entry.
        /// </summary>
        protected void AddEnhancementFeatures( string baseNumberOnly, EnhancementInfo enhancementInfo )
        {
            // Throws when enhancementInfo is null, unlike the multi-tier helpers, which accept
            // null.
            foreach ( EnhancementFeatureEntries featureEntry in enhancementInfo.EnhancementFeatures )
            {
                string number = string.Format( "{0}{1}-{2}",
                    baseNumberOnly,
                    featureEntry.FeatureId.BaseFeatureGeneration,
                    featureEntry.FeatureId.OptionBase );

                // If null description for this feature, then use good data from common
                string desc = String.IsNullOrEmpty( featureEntry.Description ) ? enhancementInfo.CommonDescription : featureEntry.Description;

                AddModelBasedFeatureWithOptionCombos( number, desc, Version_1_000
                    , EnablesUiType.None, PhysicalLicenseOS.All
                    , featureEntry.LevelTable, null, null, int.MaxValue );
            }
        }

        /// <summary>
        /// Unlike AddBundleWithStdOpts, the filter is checked before the empty-bundle rule, and no
        /// trial or beta variant is made.
        /// </summary>
        protected void AddBundle( string bundleFeature, string version, string desc, PhysicalLicenseBundleEntryInfo[] enabledFeatures, bool alwaysAdd = false )
        {
            // Unless predefined list filtering has been done, there 
            // is not way of knowing if the bundle is meant to be viable, so PassesPredefinedFilter will always return true!
            if ( PassesPredefinedFilter( bundleFeature ) )
            {
                //
                // Unless overridden, bundles are only added if they would bundle something
                //
                if ( alwaysAdd || (enabledFeatures != null && enabledFeatures.Length > 0 ) )
                {
                    // The final false marks this as an ordinary bundle; only
                    // AddModelImplicitBundle passes true.
                    m_createInfoList.Add( new PhysicalLicenseBundleCreateInfo( bundleFeature, version, desc, enabledFeatures, false ) );
                }
            }
        }

        /// <summary>
        /// Adds the bundle with each standard option suffix, plus
        /// its trial and pre-release variants.
        /// </summary>
        protected void AddBundleWithStdOpts( string bundleFeature, string version, string desc, PhysicalLicenseBundleEntryInfo[] enabledFeatures, bool alwaysAdd = false )
        {
            //
            // Unless overridden, bundles are only added if they would bundle something
            //
            if ( alwaysAdd || (enabledFeatures != null && enabledFeatures.Length > 0 ) )
            {
                // Each suffixed bundle gets the same enabledFeatures array, not a copy.
                foreach ( PhysLicNamingConventions.StdOptionSuffixEntry entry in PhysLicNamingConventions.StdSuffixList )
                {
                    string number = bundleFeature + entry.Suffix;
                    // Unless predefined list filtering has been done, there 
                    // is not way of knowing if the bundle is meant to be viable, so PassesPredefinedFilter will always return true!
                    if ( PassesPredefinedFilter( number ) )
                    {
                        m_createInfoList.Add( new PhysicalLicenseBundleCreateInfo( number, version, desc, enabledFeatures, false ) );
                    }
                }

                //
                // Add special handling of TRL and BETA if needed
                //
                AddBundleSpecialSuffix( bundleFeature, version, desc, enabledFeatures, "-TRL", " (Trial)" );
                // Trial and beta bundles are keyed on the text before the first '-', so every
                // bundle with the same base feeds one -TRL and one -BETA entry.
                AddBundleSpecialSuffix( bundleFeature, version, desc, enabledFeatures, "-BETA", " (Pre-Release Test)" );
            }
        }

        //
        // This will add a bundle and merge with special handling if the bare feature is a basic measurement UI that implements options
        //
        private void AddBundleSpecialSuffix( string bundleFeature, string version, string desc, PhysicalLicenseBundleEntryInfo[] enabledFeatures, string specialSuffix, string specialSuffixDesc )
        {
            // RemoveEmptyEntries makes "-X" give "X" as the base, which GetFeatureBaseOnly would
            // reject; the two helpers can disagree on the base.
            string[] parts = bundleFeature.Split( new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries );
            if ( parts.Length > 0 )
            {
                string specialModeNumber = parts[ 0 ] + specialSuffix;

                //
                // We always want the special case bundles merged with other standard option combinations that have been added to the list.
                // Basically, one needs to know the measurement has a special case already defined and needs it always included in the bundled
                // feature's bundle definition.
                //
                PhysicalLicenseBundleCreateInfo prevEntry = null;
                // Only an existing bundle entry is merged into; a plain feature with the same
                // number is passed over, and a second entry is then added beside it.
                foreach ( PhysicalLicenseCreationInfo pci in m_createInfoList )
                {
                    if ( pci.Feature == specialModeNumber )
                    {
                        prevEntry = pci as PhysicalLicenseBundleCreateInfo;
                        if ( prevEntry != null )
                        {
                            break;
                        }
                    }
                }

                // Unless predefined list filtering has been done, there 
                // is not way of knowing if the bundle is meant to be viable, so PassesPredefinedFilter will always return true!
                if ( PassesPredefinedFilter( specialModeNumber ) )
                {
                    PhysicalLicenseBundleCreateInfo newEntry = new PhysicalLicenseBundleCreateInfo( specialModeNumber, version, desc + specialSuffixDesc, enabledFeatures, false );
                    // A later bundle with the same base adds its members to the earlier
                    // special-suffix bundle instead of adding a duplicate.
                    if ( prevEntry != null )
                    {
                        prevEntry.MergeDefinition( newEntry );
                    }
                    else
                    {
                        m_createInfoList.Add( newEntry );
                    }
                }
            }
        }

        /// <summary>
        /// Nothing is added for a null or empty array; the bundle's feature name is the model
        /// number itself.
        /// </summary>
        protected void AddModelImplicitBundle( PhysicalLicenseBundleEntryInfo[] enabledFeatures )
        {
            if ( enabledFeatures != null && enabledFeatures.Length > 0 )
            {
                string desc = string.Format( "Bundle to enable features tied directly to the '{0}' model", m_modelNumber );
                // The final true marks this bundle as tied to the model.
                m_createInfoList.Add( new PhysicalLicenseBundleCreateInfo( m_modelNumber, Version_1_000, desc, enabledFeatures, true ) );
            }
        }
        #endregion

        #region common methods

        /// <summary>
        /// Given a feature string that also includes its options, return just the base version of that feature (i.e. no options).
        /// </summary>
        protected string GetFeatureBaseOnly( string feature )
        {
            // Returns empty, never null, when there is no '-' or it is the first character; for
            // example "815A-PNA" gives "815A".
            string baseOnly = string.Empty;

            int index = feature.IndexOf( '-' );

            if ( index > 0 )
            {
                baseOnly = feature.Substring( 0, index );
            }
            // else the feature string either has no options or is somehow in the wrong format
            return baseOnly;
        }

        /// <summary>
        /// This method adds features not associated with a model number
        /// (i.e. Generator Pro and N6070A)
        /// </summary>
        protected void AddCommonGpVsaFeatures()
        {
            // Guarded by a static flag, so only the first factory in the process gets these
            // entries.
            if ( m_gpVsaCommonOptionsAdded == true )
            {
                return;
            }
            m_gpVsaCommonOptionsAdded = true;

            foreach ( Vsa89601XLicenses.InfoEntry info in Vsa89601XLicenses.Vsa89601XFeatures )
            {
                if ( info.IsBaseOption == true )
                {
                    // Added straight to the list, so the OS filter and the trial and beta tracking
                    // in AddFeature are skipped.
                    m_createInfoList.Add( new PhysicalLicenseCreationInfo( info.Feature, Version_1_000, info.Description, info.EnablesUI, info.RequiredOS, null ) );
                }
            }
        }

        /// <summary>
        /// This method adds features not associated with a model number
        /// (i.e. Generator Pro and N6070A) and it bases new combinations off
        /// of a feature base and option numbers
        /// </summary>
        protected void AddCommonGpVsaFeaturesWithBaseCombos( string baseFeature, string option, string baseDescription, string version, EnablesUiType enablesUI, PhysicalLicenseOS requiredOS = PhysicalLicenseOS.All )
        {
            if ( AvailableOnCurrentOS( requiredOS ) == false )
            {
                if ( DebugSwitch.TraceVerbose == true )
                {
                    Trace.WriteLine( string.Format( "AddCommonGpVsaFeaturesWithBaseCombos() filtering out {0}-{1}:{2}[{3}] as not available on OS {4}", baseFeature, option, version, requiredOS, PhysicalLicenseEnumUtil.CurrentOS ), GetType().Name );
                }
            }
            else
            {
                foreach ( KeyValuePair<string, string> licType in Vsa89601XLicenses.SuffixList )
                {
                    // For example base "89601", key "B" and option "200" give "89601B-200"; the OS
                    // check was made once above.
                    m_createInfoList.Add( new PhysicalLicenseCreationInfo( baseFeature + licType.Key + "-" + option, version, baseDescription, licType.Value, enablesUI, PhysicalLicenseOS.All, null ) );
                }
            }
        }

        /// <summary>
        /// Create a powerful bundle for all known models of this type
        /// </summary>
        protected void AddModelBasedBundledFeature( PhysicalLicenseBundleEntryInfo[] appInfo, string bundledOption, string bundledVersion, string bundledDescription )
        {
            foreach ( string prefix in PhysLicNamingConventions.ModelApplicationPrefixList )
            {
                List<PhysicalLicenseBundleEntryInfo> bundleFeatureSet = new List<PhysicalLicenseBundleEntryInfo>();
                foreach ( PhysicalLicenseBundleEntryInfo bi in appInfo )
                {
                    // Each prefix gets its own clones, so adding a model identifier does not
                    // change the caller's entries or other prefixes' copies.
                    PhysicalLicenseBundleEntryInfo biTmp = bi.Clone();
                    biTmp.AddModelIdentifier( prefix );
                    bundleFeatureSet.Add( biTmp );
                }
                // Goes through AddFeature, so the bundle is checked against this OS but not
                // against the predefined filter.
                AddFeature( new PhysicalLicenseBundleCreateInfo( prefix + bundledOption, bundledVersion, bundledDescription, bundleFeatureSet.ToArray(), false ) );
            }
        }

        /// <summary>
        /// Static, so it can be used without a factory instance.
        /// </summary>
        protected static bool AvailableOnCurrentOS(PhysicalLicenseOS requiredOS)
        {
            //
            // Short circuit default cases
            //
            if ( requiredOS == PhysicalLicenseOS.None )
            {
                // Just in case someone used this to say unavailable
                return true;
            }
            else if ( requiredOS == PhysicalLicenseOS.All )
            {
                return true;
            }
            else
            {
                // Available when any required OS flag matches the current OS.
                return PhysicalLicenseEnumUtil.AreAnySet( requiredOS, PhysicalLicenseEnumUtil.CurrentOS );
            }
        }

        private static void OnUnknownProductNameValue( string unknownMsg )
        {
        }

        /// <summary>
        /// Call this to check if a given feature is present in a
        /// table of well-known feature definitions to be used as a filter.
        /// </summary>
        /// <param name="feature">feature to check</param>
        /// <returns>false == filtered out</returns>
        protected bool PassesPredefinedFilter( string feature )
        {
            // Turned off for licenses other than SA
            if ( !PredefinedFilterEnabled )
            {
                return true;
            }
            // Any feature absent from the well-known table is rejected, including every generated
            // suffix variant.
            if ( !FeatureToFeatureData.Instance.ContainsFeature( feature ) )
            {
                if ( DebugSwitch.TraceVerbose == true )
                {
                    Trace.WriteLine( string.Format( "PassesPredefinedFilter() filtering out {0} as not predefined on {1}", feature, m_modelNumber ), GetType().Name );
                }
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Override standard behavior to return a more specific string
        /// </summary>
        public override string ToString()
        {
            return GetType().Name;
        }
        #endregion
    }
    #endregion
}
