using Agilent.SA.InstInterfaces;
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenses;
using Agilent.SA.Utils;
using Keysight.Ccl.Api;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// Base class for logical licenses.
    /// </summary>
    /// <remarks>
    /// This base class provides the "plumbing" to find and subscribe
    /// to any related physical licenses. 
    /// 
    /// <para>
    /// To connect the logical license to the generic licensing service,
    /// the subclasses are assumed to call Initialize(string) after the
    /// constructor has been called.
    /// </para>
    /// 
    /// <para>
    /// The logical licenses are intended to normally not require derived
    /// classes to override the virtual/protected methods, except for a
    /// few notable exceptions:
    /// <ul>
    /// <li>Constructor: Specialized logical licenses must call the base class constructor and
    /// then use the protected methods (such as AddId) to setup the licensing information 
    /// for the logical license.</li>
    /// <li>CreateProperty: this virtual method can be overcome to return a specialized property</li>
    /// <li>FilterOutLicense: this virtual method can overcome to return the policy of which
    /// features to filter out</li>
    /// <li>ToString: a best practice is to always override this method to facilitate trace output</li>
    /// </ul>
    /// </para>
    /// </remarks>
    public abstract class LogicalLicenseBase : MarshalByRefObject, ILogicalLicense, ILogicalLicenseInfo, ILogicalLicenseId, IAppInfoLogicalLicense, IDisposable
    {
        #region constants
        protected const string InvalidModelNumber = "<invalid>";
        public const string EssentialFw9060Base = "9060";
        protected const string EssentialFwM90XA = "M9391A";
        protected const string EssentialFwUXM = "T7515A";
        public const string OptionCodeJustEssentialFW = "EFW";
        public const string OptionCodeEssentialFwPlusIQ = "EIQ";
        #endregion

        #region base class properties and static common methods
        /// <summary>
        /// The trace switch for logical licensing.
        /// </summary>
        /// <see cref="DiagTraceSwitch"/>
        public static TraceSwitch DebugSwitch
        {
            get
            {
                return _debug;
            }
        }

        /// <summary>
        /// Override this to prohibit subscription/unsubscription without
        /// knowing the PublicKeyToken.
        /// </summary>
        protected virtual bool SubscribeSecurely
        {
            get
            {
                // by default this value is true,
                // but some pre-A.16.00 APIs might need a way to remove this.
                return true;
            }
        }
        #endregion

        #region ILogicalLicense and ILogicalLicenseInfo Interface Implementation
        /// <summary>
        /// Gets the feature string for the license
        /// </summary>
        public string Feature { 
            get
            {
                return m_feature;
            }
            protected set
            {
                m_feature = value;
            }
        }

        /// <summary>
        /// Gets the version of the license enabling this logical feature
        /// </summary>
        public PhysicalLicenseVersion Version { 
            get
            {
                lock (m_stateLock)
                {
                    return _version;
                }
            }
        }

        /// <summary>
        /// Gets the version of the license enabling this logical feature as a string
        /// </summary>
        public string VersionText {
            get
            {
                lock (m_stateLock)
                {
                    return _version.VersionText;
                }
            }
            protected set
            {
                lock (m_stateLock)
                {
                    _version = new PhysicalLicenseVersion(value);
                }
            }
        }

        /// <summary>
        /// Gets the feature's license is available state
        /// </summary>
        public bool State { 
            get
            {
                lock (m_stateLock)
                {
                    return m_status;
                }
            }
            set
            {
                lock (m_stateLock)
                {
                    m_status = value; 
                }
            }
        }

        /// <summary>
        /// Gets any property of the feature the license enables
        /// </summary>
        public ILogicalLicensePropertyBase Property { 
            get
            {
                lock (m_stateLock)
                {
                    return _property;
                }
            }
        }

        /// <summary>
        /// Gets the feature human readable string for the license
        /// </summary>
        public string DisplayFeature
        {
            get
            {
                return m_displayFeature;
            }
            protected set
            {
                m_displayFeature = value;
            }
        }

        /// <summary>
        /// The license id string for the logical license
        /// </summary>
        /// <remarks>
        /// Typically, this will be the same as the Feature string, but
        /// usually with a "N" or "-NR" prefix, depending on the model.
        /// </remarks>
        public string Id
        {
            get
            {
                return m_id;
            }
        }

        /// <summary>
        /// Entire set of physical licenses used by this logical license
        /// </summary>
        public SortedSet<PhysicalLicenseKey> DependentLicenses
        {
            get
            {
                // A copy is returned, so callers cannot change the subscription table.
                return new SortedSet<PhysicalLicenseKey>(m_dependentLicenseKeys.Keys);
            }
        }

        /// <summary>
        /// This is used to make sure we subscribe to trusted license instances only
        /// </summary>
        /// <remarks>
        /// <para>
        /// This is a security measure to prevent assemblies that impersonate licenses
        /// from being subscribed to and sending false events to our application.
        /// </para>
        /// <para>
        /// Subclasses must set this property to a 256 character string
        /// corresponding to the 128 bit public key token.
        /// NOTE: These values can be discovered using 'sn.exe' available in
        /// the .Net SDK 3.0 Software Development Kit (set in the System PATH.)  You can acquire
        /// the public key token for a given generated assembly (DLL) by
        /// executing the command:  sn -Tp License_YSA.dll
        /// There is currently a complication with this value being different for
        /// the Win32 CLR and 64-bit CLR versions of the assemblies.
        /// </para>
        /// </remarks>
        public string PublicKeyToken
        {
            get
            {
                return m_publicKeyToken;
            }
            [StrongNameIdentityPermission(SecurityAction.Demand, PublicKey="002400000480000094000000060200000024000052534131000400000100010009CC3AB8C381230F123E1F483D3AC8483AB6755F7DA0B0567F88450FF10CB8BC9F77A7755C624CE3A0D7298CE6ABE2B63E0F2A05B6FBEAA719850978599F0C3D9854E51DDD8D91C954DB1EAE2C3A172F8598E4F7C91AC36B55619A0DABDD3C2615E93E98306634960D5FE11D09E0C7658A82F6C7423988896C6990B4E1CBDAA8")]
            set
            {
                m_publicKeyToken = value;
            }
        }

        /// <summary>
        /// Get the license IDs this logical license depends on (if any) 
        /// </summary>
        /// <remarks>
        /// Typically, this list will have only one entry, but in the
        /// case of a feature requiring multiple physical licenses,
        /// it could be more than one.
        /// </remarks>
        public List<string> GroupInfo
        {
            get
            {
                // Main search entries are listed first, in priority order. Prerequisites follow,
                // ordered by search id.
                List<string> licInfo = new List<string>();
                foreach (PhysicalLicenseSearchEntry idEntry in _physLicGroupList)
                {
                    licInfo.Add(idEntry.ToString());
                }

                foreach (PhysicalLicensePrereqSearchEntry idEntry in _physLicPreReqGroups.Values)
                {
                    licInfo.Add(idEntry.ToString());
                }
                return licInfo;
            }
        }
        #endregion

        #region ILogicalLicense.Changed event
        /// <summary>
        /// Event when a property or license availability changes
        /// </summary>
        public event EventHandler Changed;
        #endregion // ILogicalLicense.Changed event

        #region Methods intended to be overridden by subclasses

        /// <summary>
        /// Override points (for source compatibilty) for sublcasses with their constructor.
        /// </summary>
        public LogicalLicenseBase()
        {
            // Create the logical license
            UpdatePreferredIdOnProperyChanged = false;
            // The handler is static and shared by all instances. Only the first instance
            // constructed fetches it.
            if (m_licenseHandler == null)
            {
                m_licenseHandler = LicenseHandlerHelper.GetLicenseHandler();
            }
            m_modelNumber = m_licenseHandler.ModelNumberIsValid ? m_licenseHandler.GetModelNumber() : LogicalLicenseBase.InvalidModelNumber;

            // This virtual call runs before the derived constructor body, so an override must not
            // depend on fields set in that constructor.
            CreatePropertyAndEvaluator(out _property, out _evaluator);
        }

        /// <summary>
        /// Override point: this method is used to create special properties
        /// if specified by the derived class.
        /// </summary>
        /// <param name="property">out parameter: specialized property to be created.</param>
        /// <param name="evaluator">out parameter: specialized evaluator to be created.</param>
        /// <remarks>
        /// Specialized logical licenses with interesting properties (such
        /// as options or pre-loaded data) can override this method to create
        /// and return a specialized property.
        /// </remarks>
        protected virtual void CreatePropertyAndEvaluator(out ILogicalLicensePropertyBase property, out LogicalLicenseEvaluatorBase evaluator)
        {
            LogicalLicenseNoProperty p = new LogicalLicenseNoProperty(this.GetType().Name);
            property = p;
            evaluator = new LogLicDefaultEvaluator(p);
       }

        /// <summary>
        /// Get or set whether or not this logical license is "Option"-based, and thus able 
        /// to update its preferred Id.
        /// </summary>
        /// <remarks>
        /// Most logical licenses will not support options - but when they do, setting this
        /// property can (when true) enable supporting the connection between logical licensing and
        /// option scripting.
        /// </remarks>
        protected bool UpdatePreferredIdOnProperyChanged
        {
            get;
            set;
        }


        /// <summary>
        /// Helper method to load the human readable name of the logical license
        /// </summary>
        protected void LoadDisplayFeature()
        {
            if (string.IsNullOrEmpty(m_feature))
            {
                return;
            }

            IApplicationFinder finder = InstrumentServiceProvider.GetService<IApplicationFinder>();
            IApplicationInfo app = finder.GetApplicationInfo(m_feature);
            // With no feature set, or no titles found, the display name keeps its previous value.
            if ((app != null) && (app.Titles != null))
            {
                // first get the "main title" (prior to any ','
                string[] title = app.Titles.Split(new char[] { ',' });
                if (title.Length > 0)
                {
                    m_displayFeature = title[0];
                }
            }
        }

         /// <summary>
        /// Users of this class can override this method to perform
        /// custom actions upon loss of licensing.  The default is
        /// to display increasingly urgent messages about losing control of the app.
        /// </summary>
        /// <remarks>
        /// The intent is to display the warning messages for one point in time 
        /// per second, not repeat them multiple times per second at the same point in time.
        /// </remarks>
        protected virtual void IssueTerminationWarning()
        {
            // Make these appsettings adjustable for automation, especially
            // for Swept SA mode tests, so that measurements can be taken in the preferred period if desired.
            string appOne = XsaConfigUtil.AppSettings["LicensingService.FirstTerminationWarningTime"];
            // Missing or unparsable settings fall back to the defaults 15, 10 and 5 seconds. With
            // those defaults, the messages appear at 15, 10 and 5 seconds, and the method returns
            // 15 seconds after it started.
            int time1 = ParseIntegerTime(appOne, 15);
            string appTwo = XsaConfigUtil.AppSettings["LicensingService.SecondTerminationWarningTime"];
            int time2 = ParseIntegerTime(appTwo, 10);
            string appThree = XsaConfigUtil.AppSettings["LicensingService.FinalTerminationWarningTime"];
            int time3 = ParseIntegerTime(appThree, 5);

            // 15 is the default
            DisplayTerminationWarningMessage(time1);

            // This one is the earliest message, to be displayed next
            if (time1 > time2)
            {
                Thread.Sleep((time1 - time2) * 1000);
            }

            // This one is a factor of two from the default...
            DisplayTerminationWarningMessage(time2);

            // The one on which we're going to lose control.
            if (time2 > time3)
            {
                Thread.Sleep((time2 - time3) * 1000);
            }

            DisplayTerminationWarningMessage(time3);

            // Allow it to be shown completely before the app terminates.
            if (time3 > 0)
            {
                Thread.Sleep(time3 * 1000);
            }
        }

        private static int ParseIntegerTime(string time1, int defaultValue)
        {
            int initialTime = defaultValue;

            if (!string.IsNullOrEmpty(time1))
            {
                try
                {
                    initialTime = int.Parse(time1, CultureInfo.InvariantCulture);
                }
                catch
                {
                    initialTime = defaultValue;
                }
            }
            return initialTime;
        }

        /// <summary>
        /// Displays an increasingly urgent messages about losing control of the app.
        /// </summary>
        /// <param name="seconds">
        /// Number of seconds in which the license/feature access will be terminated.
        /// </param>
        /// <seealso cref="IssueTerminationWarning">the overall warning that calls this</seealso>
        protected virtual void DisplayTerminationWarningMessage(int seconds)
        {
            DisplayTerminationWarningMessage(seconds, "Licensing.NoLicenseTerminate4");
        }

        /// <summary>
        /// Displays an increasingly urgent messages about losing control of the app
        /// using resource minutes and seconds.
        /// </summary>
        /// <param name="seconds">
        /// Number of seconds in which the license/feature access will be terminated,
        /// rounded up to the nearest minute.
        /// </param>
        /// <param name="messageKey">the resource to retrieve minutes/seconds for substitution.</param>
        /// <param name="roundTo">The multiple to which it should be rounded, minutes is default.</param>
        /// <seealso cref="IssueTerminationWarning">the overall warning that calls this</seealso>
        protected virtual void DisplayTerminationWarningMessage(int seconds, string messageKey, int roundTo = 1)
        {
            // The resource manager is static and shared by all instances. When the factory has no
            // "common" manager, one is created from the message catalog next to this assembly.
            if (m_resourceManager == null)
            {
                ISAResourceManagerFactory resourceManagerFactory = InstrumentServiceProvider.GetService<ISAResourceManagerFactory>();
                m_resourceManager = resourceManagerFactory.GetResourceManager("common");

                if (m_resourceManager == null)
                {
                    string catalogPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Agilent.SA.MessageCatalog.dll");
                    m_resourceManager = resourceManagerFactory.CreateResourceManager("common", catalogPath);
                }
            }

            // Rounds to the nearest multiple of roundTo. For example, 89 seconds with roundTo 60
            // gives 89/60 = 1.48, which rounds to 1 and then to 60 seconds; 90 rounds to 2 and
            // gives 120.
            if (roundTo > 1)
            {
                double val = seconds;
                double ofWhat = roundTo;
                double fMinutes = val / ofWhat; // 89.0 --> 1.483333
                fMinutes = Math.Round(fMinutes); // 1.4833 ---> 1.0
                seconds = (int)fMinutes * roundTo; // it's an int, but 89 is now 60
            }

            // Negative times are clamped to 0, so the message shows "0 seconds" and not an empty
            // time.
            if (seconds < 0)
            {
                seconds = 0;
            }

            // setup some specific strings
            TimeSpan time = new TimeSpan(0, 0, seconds);
            string sSeconds = null;
            // Seconds are left out only for a whole minute or hour greater than zero. For example,
            // 60 gives "1 minute" and 0 gives "0 seconds".
            if ((time.Seconds == 0) && (seconds > 0))
            {
                sSeconds = "";
            }
            else
            {
                string secondsResource = m_resourceManager.GetMessage("Licensing.TimeSeconds");
                sSeconds = string.Format(secondsResource, time.Seconds.ToString());
            }

            string sMinutes = null;
            if (time.Minutes == 0)
            {
                sMinutes = "";
            }
            else
            {
                string minutesResource = m_resourceManager.GetMessage("Licensing.TimeMinutes");
                sMinutes = string.Format(minutesResource, time.Minutes.ToString());
                if (!string.IsNullOrEmpty(sSeconds))
                {
                    // The separator spaces are added only when a lower part follows. For example,
                    // 3600 gives "1 hour" with no trailing space.
                    sMinutes += " ";
                }
            }

            string sHours = null;
            if ((time.Hours == 0) && (time.Days == 0))
            {
                sHours = "";
            }
            else
            {
                string hoursResource = m_resourceManager.GetMessage("Licensing.TimeHours");
                // Days are folded into hours. For example, 90000 seconds is 1 day 1 hour, which is
                // shown as 25 hours.
                sHours = string.Format(hoursResource, (time.Hours + 24 * time.Days).ToString());
                if ((!string.IsNullOrEmpty(sMinutes)) || (!string.IsNullOrEmpty(sSeconds)))
                {
                    sHours += " ";
                }
            }

            if (m_messageService == null)
            {
                m_messageService = InstrumentServiceProvider.GetService<IMessageService>();
            }

            m_messageService.PostWarningMsg(
                ScpiStatusNumber.SystemError,
                m_resourceManager.GetResourceManager(messageKey),
                messageKey, new object[] { m_displayFeature, sHours, sMinutes, sSeconds });

            if (DebugSwitch.TraceWarning)
            {
                Trace.WriteLine(
                    string.Format("Publishing termination in {0}:{1}:{2} message for {3}", sHours, sMinutes, sSeconds, this.ToString()),
                    DebugSwitch.DisplayName);
            }
        }

        /// <summary>
        /// Allows translating from one enum type to the other
        /// </summary>
        /// <param name="eventType">an event type from the physical licensing subsystem</param>
        /// <returns>an event type for the logical licensing subsystem</returns>
        protected LogicalLicenseEventType TranslateEventType(Agilent.SA.PhysicalLicenseInterfaces.PhysicalLicenseEventType eventType)
        {
            if (eventType == PhysicalLicenseEventType.Removed)
            {
                return LogicalLicenseEventType.Removed;
            }
            else if (eventType == PhysicalLicenseEventType.Added)
            {
                return LogicalLicenseEventType.Added;
            }
            else if (eventType == PhysicalLicenseEventType.Changed)
            {
                return LogicalLicenseEventType.Changed;
            }
            else
            {
                return LogicalLicenseEventType.None;
            }
        }

        /// <summary>
        /// Gets a list of simple license Ids, based on the current model's capabilities
        /// And whether the license should try to account for on-host support.
        /// </summary>
        /// <param name="baseId">the base without model specific prefixes</param>
        /// <returns>a list of licenses of the form: "<prefix><Id>"</returns>
        /// <example>An X-Series analyzer with baseId of "SEC" returns { "N9049A-SEC" } </example>
        protected IEnumerable<string> GetIds(string baseId)
        {
            return GetIds(baseId, PhysLicNamingConventions.ModelApplicationPrefixList, PhysLicNamingConventions.ModelDefaultPrefix);
        }

        private IEnumerable<string> GetIds(string baseId, IEnumerable<string> orderedPrefixList, string defaultPrefix)
        {
            List<string> idList = new List<string>();
            // Prefixes are tried in the model's order, so the returned ids keep that preference
            // order.
            foreach (string prefix in orderedPrefixList)
            {
                string id = prefix + baseId;
                if (m_licenseHandler.IsLicenseInstalled(id, GroupByEnum.PotentialPhysicalLicenseOrNot))
                {
                    idList.Add(id);
                }
            }

            // if none were found, return the one for our current model.
            if (idList.Count == 0)
            {
                idList.Add(defaultPrefix + baseId);
            }

            return idList;
        }


        /// <summary>
        /// Like GetIds, except takes a Boolean that says licenses beginning with "N" or "-NR" are
        /// permissible for S- or X-Series models, if true.  
        /// This is now considered obsolete, not because the licenses don't exist,
        /// but because this works best when tied to a model+platform combination rather than a club-type.
        /// </summary>
        /// <param name="baseId">license suffix</param>
        /// <param name="extSupport">true to allow "N" licenses for S-/X-Series</param>
        /// <returns>a list of licenses</returns>
        protected IEnumerable<string> GetIds(string baseId, bool extSupport)
        {
            if (extSupport)
            {
                return GetIds(baseId);
            }
            else
            {
                // On models with a U, V or Y prefix, or with both V and Y, only the "N" prefixed
                // id is returned, even if other ids are installed.
                if (PhysLicNamingConventions.ModelUsesPrefix("U") || 
                    PhysLicNamingConventions.ModelUsesPrefix("V") || 
                    PhysLicNamingConventions.ModelUsesPrefix("Y") ||
                    this.ModelUsesYVApplicationPrefix)
                {
                    List<string> alt = new List<string>();
                    // These should *only* use the "N" variety of license.
                    alt.Add("N" + baseId);
                    return alt;
                }
                else
                {
                    // not X Series, so use the standard Get Ids
                    return GetIds(baseId);
                }
            }
        }

        /// <summary>
        /// Gets a value that indicates whether or not the model uses only
        /// the application prefixes associated with Y and V.
        /// </summary>
        protected bool ModelUsesYVApplicationPrefix
        {
            get
            {
                // Set it up such that N(88/96)0x models exclusively use the "-NR" prefix license
                // requirements
                return PhysLicNamingConventions.ModelUsesPrefix("V") && PhysLicNamingConventions.ModelUsesPrefix("Y");
            }
        }

        /// <summary>
        /// Adds the given itemes from the 9060 feature/licensing base to the list of licenses associated
        /// with this logical license.
        /// </summary>
        /// <param name="earliestRev">
        /// The model's licensing base to use to filter the initial Pxx01BYY Id.
        /// </param>
        protected void Add9060Ids(char earliestRev, IEnumerable<IPhysLicenseSearchFilter> additionalFilters = null)
        {
            List<IPhysLicenseSearchFilter> filterList = new List<IPhysLicenseSearchFilter>();
            filterList.Add(new EarliestGenerationFilter(earliestRev.ToString()));
            if (additionalFilters != null)
            {
                filterList.AddRange(additionalFilters);
            }

            this.AddId(
                new PhysicalLicenseSearchEntry(
                    this,
                    EssentialFw9060Base,
                    GroupByEnum.LicenseGroupId,
                    false, filterList));
        }

        /// <summary>
        /// For M90XA models, this method adds the M90xA Option Base Id to the list
        /// of licenses associated with this logical license.  In all other cases,
        /// this method does nothing.
        /// </summary>
        protected void CheckForRequiredM9391A()
        {
            if (PhysLicNamingConventions.ModelUsesPrefix("M"))
            {
                AddId(new PhysicalLicenseSearchEntry(this, EssentialFwM90XA, GroupByEnum.LicenseGroupId, false));
            }
        }
        /// <summary>
        /// For UXM models, this method adds the T7515A Option Base Id to the list
        /// of licenses associated with this logical license.  In all other cases,
        /// this method does nothing.
        /// </summary>
        protected void CheckForRequiredT7515A()
        {
            if (PhysLicNamingConventions.ModelUsesPrefix("T"))
            {
                AddId(new PhysicalLicenseSearchEntry(this, EssentialFwUXM, GroupByEnum.LicenseGroupId, false));
            }
        }

        /// <summary>
        /// Add all acceptable Essential fw option base features to the Id list for the license.
        /// </summary>
        /// <param name="earliestRev">
        /// Earliest possible acceptable "satisfying" generation, for options sold as "N9000A-235".</param>
        protected void AddEssentialFwModels(char earliestRev)
        {
            // The order of inclusion in this list determines the filter order applied.
            // The first filter applied will "win".
            Add9060Ids(earliestRev);
            CheckForRequiredM9391A();
            CheckForRequiredT7515A();
        }

        public static bool IsEssentialFwLicense(IPhysicalLicenseInfo license)
        {
            bool isEssentialFw = false;
            string baseId = license.FeatureData.BaseId;
            // The M and T base ids count only on models that use that prefix, and they are
            // compared without regard to case. The 9060 base counts on every model and is compared
            // exactly.
            if (PhysLicNamingConventions.ModelUsesPrefix("M") && baseId.Equals(EssentialFwM90XA, StringComparison.InvariantCultureIgnoreCase))
            {
                isEssentialFw = true;
            }
            else if (PhysLicNamingConventions.ModelUsesPrefix("T") && baseId.Equals(EssentialFwUXM, StringComparison.InvariantCultureIgnoreCase))
            {
                isEssentialFw = true;
            }
            else if (baseId.Equals(LogicalLicenseBase.EssentialFw9060Base))
            {
                isEssentialFw = true;
            }
            return isEssentialFw;
        }

        /// <summary>
        /// Add an Id to the search order list.
        /// </summary>
        /// <param name="id">
        /// The exact license Id to add.  Primarily for license groups and
        /// prefix-independent licenses such as N9000A.  Use AddBaseId for
        /// prefix dependent licenses.
        /// </param>
        /// <param name="searchType">Indicates whether or not the base id is a fully qualified id, the base
        /// of an option-based license, or of Generation-based id, etc.</param>
        protected void AddId(string id, GroupByEnum searchType = GroupByEnum.LicenseOrTemplateId)
        {
            // An empty id adds nothing. A null id is not caught here and fails further down.
            if (id == string.Empty)
            {
                return;
            }
            AddId(CreateGroup(id, searchType));
        }

        protected void AddId(
            LicenseSpecialGroupEnum specialGroupValue,
            IPhysLicenseSearchFilter additionalFilter,
            bool usesOption = true)
        {
            AddId(new PhysicalLicenseSearchEntry(
                    this,
                    specialGroupValue.ToString(),
                    GroupByEnum.LicenseGroupId,
                    usesOption,
                    additionalFilter));
        }

        protected void AddId(
            LicenseSpecialGroupEnum specialGroupValue,
            bool usesOption = true,
            IEnumerable<IPhysLicenseSearchFilter> additionalFilters = null)
        {
            AddId(new PhysicalLicenseSearchEntry(
                    this,
                    specialGroupValue.ToString(),
                    GroupByEnum.LicenseGroupId,
                    usesOption,
                    additionalFilters));

            // Any special group that uses options makes the preferred id follow property changes.
            if (usesOption)
            {
                this.UpdatePreferredIdOnProperyChanged = true;
            }
        }

        /// <summary>
        /// Adds a list of license ids to the beginning of the ordered search list.
        /// </summary>
        /// <param name="idList">The list of ids.</param>
        /// <param name="searchType">the type id with which to search for them. (default exact)</param>
        protected void AddIds(
            IEnumerable<string> idList, 
            GroupByEnum searchType = GroupByEnum.TemplateId)
        {
            foreach (string id in idList)
            {
                AddId(id, searchType);
            }
        }

        /// <summary>
        /// Creates a sequence of AHx00camp applications,
        /// using "Core-level" filtering.
        /// </summary>
        /// <param name="idStemBase">
        /// The application core string to search for in the device data file,
        /// such as "AHx00camp-ADDLID2" for a non-newstyle platform.
        /// </param>
        /// <param name="initialEarliestGeneration">
        /// The earliest generation from which to start (default = "A") to include
        /// suffixed-based portions of an AHX00-like id, such as "A-FULL"
        /// </param>
        /// <param name="baseVersionList">Version prefixes, such as "A" or "B", whose presence
        /// implies this logical license is available (in conjunction with a more generic license.)
        /// The default value is in PhysLicNamingConventions.StandardBaseGenerationList.</param>
        protected void AddApplicationId(string idStemBase, string initialEarliestGeneration = "A", IEnumerable<string> baseVersionList = null)
        {
            // Generations are compared as upper-case ordinal strings. For example, with earliest
            // "B" the list A, B, C keeps B and C.
            initialEarliestGeneration = initialEarliestGeneration.ToUpperInvariant();
            if (baseVersionList == null)
            {
                baseVersionList = PhysLicNamingConventions.StandardBaseGenerationList;
            }

            List<string> allowedVersions = new List<string>();
            foreach (string version in baseVersionList)
            {
                var generation = version.ToUpperInvariant();
                if (generation.CompareTo(initialEarliestGeneration) >= 0)
                {
                    allowedVersions.Add(generation);
                }
            }

            this.AddId(new PhysicalLicenseSearchEntry(
                    this, 
                    idStemBase, 
                    GroupByEnum.LicenseGroupId,
                    false, new GenerationListFilter(allowedVersions)));
        }

        /// <summary>
        /// Add an Id with a custom filter to the search order list.
        /// </summary>
        /// <param name="idEntry">
        /// The new physical license search entry being added.
        /// </param>
        protected void AddId(PhysicalLicenseSearchEntry idEntry)
        {
            if (idEntry == null)
            {
                return;
            }
            // Entries are keyed by SearchId, so the first entry added for an id keeps its priority
            // and search type. Later duplicates are ignored, whether or not their types conflict.
            if (!_physLicGroupByName.ContainsKey(idEntry.SearchId))
            {
                this._physLicGroupByName.Add(idEntry.SearchId, idEntry);
                this._physLicGroupList.Add(idEntry);
                // Priority equals the insertion index. So the order of AddId calls in a
                // constructor sets the search preference, with earlier calls winning.
                idEntry.Priority = _physLicGroupList.Count - 1;

                if (DebugSwitch.TraceVerbose)
                {
                    Trace.WriteLine(
                        string.Format("{0}.AddId() adding {1} with Priority={2}", this.GetType().Name, idEntry.Name, idEntry.Priority),
                        DebugSwitch.DisplayName);
                }
            }
            else
            {
                var existingEntry = _physLicGroupByName[idEntry.SearchId];
                if (existingEntry.SearchType != idEntry.SearchType)
                {
                    Trace.WriteLine(
                        string.Format("{0}.AddId() already contains entry conflicting {1}, ignoring {2}", this.GetType().Name, existingEntry.Name, idEntry.Name),
                        DebugSwitch.DisplayName);
                }
                else if (DebugSwitch.TraceWarning)
                {
                    Trace.WriteLine(
                        string.Format("{0}.AddId() already contains entry {1}, ignoring duplicate {2}", this.GetType().Name, existingEntry.Name, idEntry.Name),
                        DebugSwitch.DisplayName);
                }
            }
        }

        protected void AddLegacyVxaIds()
        {
            AddId(LicenseSpecialGroupEnum.VectorApps, false);
        }
        #endregion // methods that are intended to be overridden by subclasses
        #region Other protected methods for derived classes

        /// <summary>
        /// Create a group search entry
        /// </summary>
        /// <param name="id">the basis of the search</param>
        /// <param name="searchType">the currently specified search type in the call - will
        /// be updated by this method, if it's specified as LicenseOrTemplateId.</param>
        /// <returns>a single entry for this search.</returns>
        protected PhysicalLicenseSearchEntry CreateGroup(string id, GroupByEnum searchType)
        {
            if (id == string.Empty)
            {
                return null;
            }

            bool usesOption = DetermineGroupParameter(id, ref searchType);

            return new PhysicalLicenseSearchEntry(this, id, searchType, usesOption);
        }

        /// <summary>
        /// Helper method to determine settings for <paramref name="searchType"/>.
        /// </summary>
        /// <param name="searchType">
        /// Inout parameter: the search type to search for.  If the caller passes
        /// <see cref="GroupByEnum.LicenseOrTemplateId"/>, this code will update this
        /// parameter with <see cref="GroupByEnum.LicenseGroupId"/> or <see cref="GroupByEnum.TemplateId"/>.
        /// </param>
        /// <returns>true if the license/template id uses an option.</returns>
        private static bool DetermineGroupParameter(string id, ref GroupByEnum searchType)
        {
            // A dash in the id is taken as a hint that an option is used. This holds only when the
            // feature database has neither a group nor a template for the id.
            bool usesOption = id.Contains(@"-");

            if (FeatureToFeatureData.Instance.ContainsLicenseGroup(id))
            {
                searchType = (searchType == GroupByEnum.LicenseOrTemplateId) ? GroupByEnum.LicenseGroupId : searchType;
                // Only the first template in the group decides whether the group uses options.
                foreach (IPhysLicFeatureTemplateData data in FeatureToFeatureData.Instance.GetIdsForLicenseGroup(id))
                {
                    usesOption = data.UsesOption;
                    break;
                }
            }
            else if (FeatureToFeatureData.Instance.ContainsID(id))
            {
                IPhysLicFeatureTemplateData data = FeatureToFeatureData.Instance[id];
                usesOption = data.UsesOption;
                searchType = (searchType == GroupByEnum.LicenseOrTemplateId) ? GroupByEnum.TemplateId : searchType;
            }
            else if (searchType == GroupByEnum.LicenseOrTemplateId)
            {
                // An unknown id with a dash is searched as a template; one without a dash is
                // searched as a license group.
                searchType = usesOption ? GroupByEnum.TemplateId : GroupByEnum.LicenseGroupId;
            }
            return usesOption;
        }

        /// <summary>
        /// Look at the licenses that have been installed and
        /// select a license for consideration during the evaluation
        /// of the feature.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The idList has been pre-sorted such that the highest-value entries
        /// are entries that make most sense to use.  As a result, iterating
        /// the list in the increasing index order finds the exact match
        /// that is "best" based on that ordered list.
        /// </para>
        /// </remarks>
        protected void UpdateId()
        {
            if (_physLicGroupList.Count < 1)
            {
                return;
            }

            bool preferredIdSet = false;

            // Every entry is refreshed, even after a match is found, so each entry keeps its own
            // found id current. Only the first entry with a valid license, which has the highest
            // priority, sets the id.
            foreach (PhysicalLicenseSearchEntry entry in _physLicGroupList)
            {
                entry.UpdateFoundId();
                if (entry.FoundValidLicenses && !preferredIdSet)
                {
                    m_id = entry.FoundId;
                    preferredIdSet = true;
                }
            }

            // With no valid license anywhere, the id falls back to the last, lowest-priority
            // entry's found id, or to its search id.
            if (!preferredIdSet)
            {
                m_id = _physLicGroupList[_physLicGroupList.Count - 1].FoundId;
            }
        }

        /// <summary>
        /// Find the Id of physical license that enables the specified feature.
        /// </summary>
        /// <param name="feature">the feature to find in the Id list.</param>
        /// <returns>the index in the list (if found) or -1</returns>
        protected int FindFeature(string feature)
        {
            for (int i = 0; i < _physLicGroupList.Count; i++)
            {
                if (_physLicGroupList[i].EnablesFeature(feature))
                {
                    return i;
                }
            }
            return -1;
        }
        #endregion

        #region member data

        /// <summary>
        /// When does this license enable the corresponding feature?
        /// It won't enable the feature if it doesn't correspond to the
        /// feature, or if it's been filtered out (due to, for example, a
        /// license that was for a different model in the same family.)
        /// </summary>
        /// <param name="feature">the feature in question</param>
        /// <returns>true if it corresponds to the feature, false otherwise.</returns>
        /// <seealso cref="FilterOutLicense(string)"/>
        public bool FeatureEnablesLicense(string feature)
        {
            // Null or empty features never match.
            if (feature == null)
            {
                return false;
            }

            if (feature.Length < 1)
            {
                return false;
            }

            if (FindFeature(feature) < 0)
            {
                return false;
            }

            // A feature found in the list can still be rejected by the filter policy of a derived
            // class.
            return !FilterOutLicense(feature);
        }
        #endregion // member data

        #region internal helper methods

        /// <summary>
        /// Compare the selected physical license the selected version to the host-loaded
        /// Id and Version numbers.  Return < 0 if the selected is greater (later, best)
        /// than the current host loaded..
        /// </summary>
        /// <param name="licAIndex">index in the Id of the current "host-set" value</param>
        /// <param name="licAVer">version associated with the current "host-set" value</param>
        /// <param name="licBIndex">index in the Id of the currently considered license</param>
        /// <param name="licBVer">version associated with the currently considered license</param>
        /// <returns>-1 if selected (B) license should be used, 
        /// 0 if not (license is the same), or
        /// 1 if the host value (A) is greater (licus, better)</returns>
        /// <remarks>
        /// This can be overridden to allow additional control by derived classes.
        /// </remarks>
        protected virtual int CompareVersions(int licAIndex, PhysicalLicenseVersion licAVer, int licBIndex, PhysicalLicenseVersion licBVer)
        {
            // Position in the search list decides first. Version data is compared only when both
            // licenses sit at the same index.
            int idPriorityCompare = CompareIdPriority(licAIndex, licBIndex);

            // if they're different, return the comparison
            if (idPriorityCompare != 0)
            {
                return idPriorityCompare;
            }

            // if they're the same, do the same comparison of the version data.
            return licAVer.CompareTo(licBVer);
        }

        /// <summary>
        /// Compare the index positions of the two physical license "Ids"
        /// </summary>
        /// <param name="idAPos">the Host's "master" ID priority Position</param>
        /// <param name="idBPos">the considered ID priority Position</param>
        /// <returns>-1 if selected (B) license should be used, 
        /// 0 if not (license is the same), or
        /// 1 if the host value (A) is greater (licus, better)</returns>
        protected virtual int CompareIdPriority(int idAPos, int idBPos)
        {
            if (idAPos == idBPos)
            {
                return 0;
            }

            // An unset host position of -1 always loses to any real position. So the first license
            // found always takes over.
            if (idAPos == -1)
            {
                return -1;
            }

            if (idBPos == -1)
            {
                return 1;
            }

            // Lower indices were added earlier and rank higher. A host at index 3 against a
            // candidate at index 1 returns -1, and the candidate is used.
            if (idAPos > idBPos)
            {
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Method to determine if a license considered as a low-level prerequisite
        /// to another license being available for use has been satisfied.
        /// </summary>
        /// <returns>true if the prerequisite is satisfied, false otherwise.</returns>
        protected bool PrerequisitesSatisfied()
        {
            // With nothing registered as a prerequisite, the check always passes and no license is
            // queried.
            if ((this._physLicPreReqGroups.Count == 0) && (m_prerequisiteLicenseKeys.Count == 0))
            {
                return true;
            }
            foreach (PhysicalLicensePrereqSearchEntry entry in this._physLicPreReqGroups.Values)
            {
                // Only entries that have not yet found a valid license are refreshed here.
                if (!entry.FoundValidLicenses)
                {
                    entry.UpdateFoundId();
                }
            }

            PrerequisitesState state = InitializePrerequisiteState();
            // Every tracked prerequisite key must be Available, including placeholder keys for
            // uninstalled features. A single missing one fails the check.
            foreach (PhysicalLicenseKey key in m_prerequisiteLicenseKeys.Keys)
            {
                // is there a group with that input?
                var prereq = m_licenseHandler.GetPhysicalLicenseInfo(key);

                state.Evaluate(prereq);
            }

            if (DebugSwitch.TraceVerbose)
            {
                Trace.WriteLine(
                    string.Format("{0}.PrerequisitesSatisfied() feature:{1}, returning {2}", GetType().Name, m_feature, state.Satisfied),
                    DebugSwitch.DisplayName);
            }
            return state.Satisfied;
        }

        /// <summary>
        /// Virtual method for derived classes to "pre-load" the state of the
        /// PrerequisitesState, such as the value that indicates "we have control."
        /// </summary>
        /// <returns>the state of the "overall" prerequisites - initially true.</returns>
        protected virtual PrerequisitesState InitializePrerequisiteState()
        {
            return new PrerequisitesState();
        }

        /// <summary>
        /// Virtual method for derived classes to identify a license that
        /// has already been evaluated to be a prerequisite licenses so that
        /// calling code can skip adding that license's properties to those
        /// of the logical feature.
        /// </summary>
        /// <param name="license">the license in question for this logical license</param>
        /// <returns>true if the license is a prerequisite license, false otherwise.</returns>
        protected bool IsPrerequisiteLicense(IPhysicalLicenseInfo license)
        {
            if (m_prerequisiteLicenseKeys.Count == 0)
            {
                return false;
            }

            return m_prerequisiteLicenseKeys.ContainsKey(license.Key);
        }

        /// <summary>
        /// Add a prerequisite physical license search entry defining a prerequisite to be checked by the logical license.
        /// </summary>
        /// <param name="prerequisiteFeature">the feature, template or group id of the prerequisite.</param>
        /// <remarks>
        /// It is possible to specify as a prerequisite a license with "no options" so that scripters don't
        /// need to construct a long complicated string of all four potential. 
        /// </remarks>
        protected void AddPrerequisitePhysicalLicense(string prerequisiteFeature, GroupByEnum searchType = GroupByEnum.LicenseOrTemplateId)
        {
            AddPrerequisitePhysicalLicense(CreatePrerequisiteGroup(prerequisiteFeature, searchType));
        }

        /// <summary>
        /// Adds a standard option license to the list of potential
        /// prerequisite licenses to follow when checking whether
        /// or not a license for a logical license is available,
        /// including only the specified special group.
        /// </summary>
        /// <param name="licenseGroupValue">the "special group" to look for in the handle' group mapping</param>
        protected void AddPrerequisitePhysicalLicense(
            LicenseSpecialGroupEnum licenseGroupValue,
            IPhysLicenseSearchFilter additionalFilter,
            bool usesOption = true)
        {
            AddPrerequisitePhysicalLicense(
                new PhysicalLicensePrereqSearchEntry(
                    this,
                    licenseGroupValue.ToString(),
                    GroupByEnum.LicenseGroupId,
                    true, // always an option.
                    additionalFilter));
        }

        /// <summary>
        /// Adds a standard option license to the list of potential
        /// prerequisite licenses to follow when checking whether
        /// or not a license for a logical license is available,
        /// including only the specified special group.
        /// </summary>
        /// <param name="licenseGroupValue">the "special group" to look for in the handle' group mapping</param>
        protected void AddPrerequisitePhysicalLicense(
            LicenseSpecialGroupEnum licenseGroupValue,
            bool usesOption = true,
            IEnumerable<IPhysLicenseSearchFilter> additionalFilters = null)
        {
            AddPrerequisitePhysicalLicense(
                new PhysicalLicensePrereqSearchEntry(
                    this,
                    licenseGroupValue.ToString(),
                    GroupByEnum.LicenseGroupId,
                    true, // always an option.
                    additionalFilters));
        }

        /// <summary>
        /// Add a prerequisite physical license search entry defining a prerequisite to be checked by the logical license.
        /// </summary>
        /// <param name="idEntry">the new physical license search entry being added as a prerequisite.</param>
        /// <remarks>
        /// It is possible to specify as a prerequisite a license with "no options" so that scripters don't
        /// need to construct a long complicated string of all four potential. 
        /// </remarks>
        protected void AddPrerequisitePhysicalLicense(PhysicalLicensePrereqSearchEntry idEntry)
        {
            if (idEntry == null)
            {
                return;
            }
            if (!this._physLicPreReqGroups.ContainsKey(idEntry.SearchId))
            {
                this._physLicPreReqGroups.Add(idEntry.SearchId, idEntry);
                idEntry.Priority = this._physLicPreReqGroups.Count - 1;

                if (DebugSwitch.TraceVerbose)
                {
                    Trace.WriteLine(
                        string.Format("{0}.AddPrerequisitePhysicalLicense() adding prerequisite {1} with Priority={2}", this.GetType().Name, idEntry.Name, idEntry.Priority),
                        DebugSwitch.DisplayName);
                }
            }
            else
            {
                var existingEntry = this._physLicPreReqGroups[idEntry.SearchId];
                if (existingEntry.SearchType != idEntry.SearchType)
                {
                    Trace.WriteLine(
                        string.Format("{0}.AddPrerequisitePhysicalLicense() already contains conflicting prerequisite {1}, ignoring {2}", this.GetType().Name, existingEntry.Name, idEntry.Name),
                        DebugSwitch.DisplayName);
                }
                else if (DebugSwitch.TraceWarning)
                {
                    Trace.WriteLine(
                        string.Format("{0}.AddPrerequisitePhysicalLicense() already contains prerequisite {1}, ignoring duplicate {2}", this.GetType().Name, existingEntry.Name, idEntry.Name),
                        DebugSwitch.DisplayName);
                }
            }
        }

        /// <summary>
        /// Create a group search entry for a prerequisite license
        /// </summary>
        /// <param name="id">the basis of the search</param>
        /// <param name="searchType">the currently specified search type in the call - will
        /// be updated by this method, if it's specified as LicenseOrTemplateId.</param>
        /// <returns>a single entry for this search.</returns>
        protected PhysicalLicensePrereqSearchEntry CreatePrerequisiteGroup(string id, GroupByEnum searchType)
        {
            if (id == string.Empty)
            {
                return null;
            }

            bool usesOption = DetermineGroupParameter(id, ref searchType);

            return new PhysicalLicensePrereqSearchEntry(this, id, searchType, usesOption);
        }

        /// <summary>
        /// Look at properties of the license to see whether or not the license can
        /// enable this license.
        /// </summary>
        /// <param name="feature">the feature string to check</param>
        /// <returns>true if it can't enable the license, and should be filtered out, 
        /// false if the license is OK.</returns>
        protected bool FilterOutLicense(string feature)
        {
            IFeatureToFeatureData featureFinder = InstrumentServiceProvider.GetService<IFeatureToFeatureData>();
            if (featureFinder == null)
            {
                // With no feature data service, every license is filtered out.
                return true;
            }

            IPhysLicFeatureTemplateData templateData = featureFinder.FindFeature(feature);
            return FilterOutLicense(templateData.ResolveFields(feature));
        }

        /// <summary>
        /// Method to filter the license based on features
        /// </summary>
        /// <param name="featureData">all of the database fields useful for determining
        /// if the license should be filtered out of the list of possible-to-use licenses.</param>
        /// <returns>true if the license should be filtered out, false otherwise.</returns>
        protected virtual bool FilterOutLicense(IPhysLicFeatureResolvedData featureData)
        {
            // By default no license is filtered out.
            return false;
        }

        /// <summary>
        /// Method to get the human readable string for the UI based on the license
        /// applicability.
        /// </summary>
        /// <returns>the human readable string for this license</returns>
        protected virtual string GetDisplayFeature()
        {
            return m_displayFeature;
        }
        #endregion

        #region OnChanged - license change handler

        /// <summary>
        /// Handler to recompute state based on change to license state
        /// </summary>
        /// <param name="key">the reporting license to lookup</param>
        /// <param name="args">the physical license event arguments.</param>
        /// <remarks>
        /// The event reported to this method isn't really what we want to know -
        /// it tells us the state, which might not be itself the one that's relevant -
        /// so for example a Removal of a license could also cause the
        /// license for this feature (e.g. a 'hold-over') to set itself as active.
        /// </remarks>
        public virtual void OnChanged(PhysicalLicenseKey key, PhysicalLicenseChangedEventArgs args)
        {
            // Every exception is traced and swallowed, because this handler runs on the physical
            // licensing layer's event path. The summary trace below still runs after a failure.
            try
            {
                bool didSaveChange = false;
                bool didNotify = false;
                bool versionInfoChanged = false;
                bool uiChanged = false;
                bool performTerminationWarning = false;
                bool notifyNeeded = false;
                // All state decisions are made under the lock. Blocking warnings and listener
                // callbacks run after it is released.
                lock (m_stateLock)
                {
                    IPhysicalLicenseInfo physicalLicenseInfo = m_licenseHandler.GetPhysicalLicenseInfo(key);

                    if (FilterOutLicense(physicalLicenseInfo.FeatureData))
                    {
                        // No change.
                        if (DebugSwitch.TraceInfo)
                        {
                            Trace.WriteLine(
                                string.Format("{0}.OnChanged({1}) filtering out license, status={2}", this.GetType().Name, key, m_status),
                                DebugSwitch.DisplayName);
                        }
                        // This return skips notification but still reaches the trace at the end of
                        // the method.
                        return;
                    }

                    // see if anyone should use a different Id
                    this.UpdateId();

                    bool oldState = m_status;

                    // When prerequisites fail, availability, property, host index and version all
                    // return to their initial values. A later change event rebuilds them from the
                    // dependent licenses.
                    if (!this.PrerequisitesSatisfied())
                    {
                        // A state change is only reported if the license was available before.
                        // Going from unavailable to unavailable stays silent.
                        didSaveChange = oldState;

                        // losing state means resetting the logical properties
                        m_status = false;
                        // Reset will do nothing if there's no property, similarly, above.
                        var oldProperty = _property;
                        _property.Reset();
                        // The reference is captured before Reset. The comparison therefore holds
                        // only if Reset changes the property in place.
                        didNotify = oldProperty.CompareTo(_property) != 0;

                        // init the version and host index info
                        m_physLicIdIndex = -1;
                        // "1.000" is the initial version from the field initializer. A version
                        // change is reported only when the version moves away from that baseline.
                        versionInfoChanged = this._version.VersionText != "1.000";
                        this._version = new PhysicalLicenseVersion("1.000");

                        notifyNeeded = didSaveChange | versionInfoChanged;
                    }
                    else
                    {
                        // Events from prerequisite licenses re-evaluate the dependent licenses
                        // below. The prerequisites are not among them, so they do not feed their
                        // own availability or properties into this feature.

                        // All dependent licenses are evaluated, not only the one that raised the
                        // event. A removal can still leave another license, such as a hold-over,
                        // keeping the feature available.
                        var eval = _evaluator.EvaluateLicenses(this.DependentLicenses);

                        didNotify = eval.PropertyChanged;
                        didSaveChange = eval.AnyLicenseAvailable != m_status;
                        m_status = eval.AnyLicenseAvailable;

                        // The termination warning is only issued on a transition from available to
                        // unavailable that a removal caused. A change event that ends access does
                        // not raise it.
                        if ((!m_status) && (didSaveChange))
                        {
                            var eventArgs = args;
                            if (eventArgs.EventType == PhysicalLicenseEventType.Removed)
                            {
                                performTerminationWarning = true;
                            }
                        }

                        // The license that raised the event is the fallback. The evaluator's
                        // preferred license takes over when it names one.
                        var preferredLicense = physicalLicenseInfo.Key;
                        if (eval.PreferredLicense != null) 
                        {
                            preferredLicense = eval.PreferredLicense.Key;
                        }

                        // We need to compare how this version scheme and this id fit 
                        // in with the "best greatest" version number thus far.
                        int hostIndex = FindFeature(preferredLicense.Feature);

                        // A negative result means the considered license should become the host
                        // index. The current index starts at -1, so the first license found with a
                        // non-negative index always wins here.
                        int cmp = CompareVersions(this.m_physLicIdIndex, this._version, hostIndex, key.Version);
                        
                        if (cmp < 0)
                        {
                            this.m_physLicIdIndex = hostIndex;
                        }

                        // The preferred id follows the option only for licenses that opted in
                        // through UpdatePreferredIdOnProperyChanged, and only when the property
                        // really changed.
                        if ((didNotify) && (UpdatePreferredIdOnProperyChanged))
                        {
                            var license = m_licenseHandler.GetPhysicalLicenseInfo(preferredLicense);

                            if (license != null)
                            {
                                UpdateGroupPreferredId(license, hostIndex);
                            }
                        }

                        versionInfoChanged = (this._version.CompareTo(eval.MaxVersion) != 0);
                        if (versionInfoChanged)
                        {
                            this._version = new PhysicalLicenseVersion(eval.MaxVersion);
                        }

                        notifyNeeded = didSaveChange | versionInfoChanged | didNotify;
                    }

                    if (didNotify)
                    {
                        m_displayFeature = GetDisplayFeature();
                    }

                    // A UI-enablement change is checked only when nothing else already requires a
                    // notification. The notify chain reports a single item, and state, property
                    // and version outrank UI.
                    if ((!notifyNeeded) && (EnabledUiHasChanged()))
                    {
                        notifyNeeded = true;
                        uiChanged = true;
                    }
                }

                // The warning runs outside the state lock because it blocks for several seconds.
                // Holding the lock would stall every other caller of this license during that
                // time.
                if (performTerminationWarning)
                {
                    IssueTerminationWarning();
                }


                if (notifyNeeded)
                {
                    DoNotify(args, didSaveChange, versionInfoChanged, didNotify, uiChanged);
                }
            }
            catch (Exception e)
            {
                string msg = string.Format("{0}.OnChanged({1}) exception caught:\n    Msg: {2}\n    Stack: {3}",
                    this.GetType().Name, key, e.Message, e.StackTrace);
                Trace.WriteLine(msg, DebugSwitch.DisplayName);
            }

            if (DebugSwitch.TraceInfo)
            {
                Trace.WriteLine(
                    string.Format("{0}.OnChanged({1}) done, {2}", this.GetType().Name, key, this.StateSummary),
                    DebugSwitch.DisplayName);
            }
       }
        /// <summary>
        /// Update the preferred license ID for the license group associated with
        /// the new ID "number" passed to this method.  We assume that the license
        /// passed here is VALID.
        /// </summary>
        /// <param name="newIdIndex">the index in the member ID list of the new host ID priority location.</param>
        protected void UpdateGroupPreferredId(IPhysicalLicenseInfo license, int newIdIndex = -1)
        {
            if ((newIdIndex < 0) && license != null)
            {
                // This license is itself the preferred...
                newIdIndex = FindFeature(license.Feature);
            }

            if (newIdIndex < 0)
            {
                return;
            }

            if (newIdIndex > (_physLicGroupList.Count - 1))
            {
                return;
            }

            var newPreferredGroup = _physLicGroupList[newIdIndex];
            if (newPreferredGroup == null)
            {
                return;
            }

            newPreferredGroup.SetPreferredId(license);
        }

        /// <summary>
        /// Helper method to determine whether the results of the license 
        /// "in general" UI-enablement query have changed, which is a bigger change
        /// than the isolated licenses targeted at a particular UI, or any
        /// one individual UI.
        /// </summary>
        /// <returns>true if the value "as a whole" has changed since last time.</returns>
        protected bool EnabledUiHasChanged()
        {
            // Only UI types that were queried through EnablesForUI are rechecked. With no earlier
            // query, no change is ever reported.
            if (m_lastEnabledUiTable.Count == 0)
            {
                return false;
            }

            bool hasChanged = false;

            // The table is copied first, because EnablesForUI writes back into
            // m_lastEnabledUiTable while this loop runs.
            var copyList = new KeyValuePair<UiType, bool>[m_lastEnabledUiTable.Count];
            m_lastEnabledUiTable.CopyTo(copyList, 0);
            foreach (KeyValuePair<UiType, bool> item in copyList)
            {
                bool lastValue = item.Value;
                // Re-querying also stores the new value. A change is therefore reported once, and
                // a second call right after returns false.
                if (this.EnablesForUI(item.Key) != lastValue)
                {
                    hasChanged = true;
                }
            }
            return hasChanged;
        }
        #endregion

        #region ToString override and Trace helpers

        /// <summary>
        /// Property returns a string but suitable for trace statements only.
        /// </summary>
        public string StateSummary
        {
            get
            {
                return GetSummary(50);
            }
        }

        /// <summary>
        /// Method to get a summary of the licensing state.
        /// </summary>
        /// <param name="maxPropertyLength">max length of the "property" string to display</param>
        /// <returns>the string for traces.</returns>
        public virtual string GetSummary(int maxPropertyLength = Int32.MaxValue)
        {
            string propString = PropertyToString();
            if (propString.Length > maxPropertyLength)
            {
                // The result has maxPropertyLength characters with the "..." included. For
                // example, with 50 a 60-character property becomes 47 characters plus "...". The
                // limit must be at least 3.
                propString = propString.Substring(0, maxPropertyLength - 3) + "...";
            }

            return string.Format(
                "Feature={0}, ID='{1}', Id#={2}:'{3}', State={4}, Version={5}, Property='{6}'", 
                m_feature, 
                m_id,
                m_physLicIdIndex,
                m_physLicIdIndex < 0 ? "" : _physLicGroupList[m_physLicIdIndex].Name,
                m_status,
                _version,
                propString);
        }

        /// <summary>
        /// Helper method to generate a string with the property's info.
        /// </summary>
        /// <returns>the property as a string</returns>
        protected virtual string PropertyToString()
        {
            if (_property == null)
            {
                return "<null>";
            }

            string propString = string.Empty;

            // Properties that are collections print their items separated by commas; other
            // properties print their ToString.
            if (_property is IEnumerable)
            {
                var list = _property as IEnumerable;

                StringBuilder asString = new StringBuilder();
                foreach (var item in list)
                {
                    if (asString.Length > 0)
                    {
                        asString.Append(",");
                    }
                    asString.Append(item.ToString());
                }
                propString = asString.ToString();
            }
            else
            {
                propString = _property.ToString();
            }

            return propString;
        }

        /// <summary>
        /// Debug helper
        /// </summary>
        protected static IPhysicalLicenseInfo GetPhysicalLicenseInfo(PhysicalLicenseKey id)
        {
            if (id == null)
            {
                return null;
            }

            // Reads the static handler, so it depends on an instance having been constructed
            // first.
            return m_licenseHandler.GetPhysicalLicenseInfo(id);
        }

        /// <summary>
        /// Returns the feature string for trace output.
        /// </summary>
        public override string ToString()
        {
            return m_feature;
        }
        #endregion // internal helper methods

        #region notify related code

        /// <summary>
        /// Cause the logical license to (re)notify all subscribers;
        /// deriving classes that define and use the LogicalLicenseInfo
        /// derivation with custom fields need to override and use the virtual
        /// DoNotify method that takes a LogicalLicenseParametersBase.
        /// </summary>
        public virtual void DoNotify(EventArgs args)
        {
            DoNotify(args, LogicalLicenseInfoItem.State);
        }

        /// <summary>
        /// Cause the logical license to (re)notify the single item that has changed
        /// NOTE: it's still sending ALL the info - if there's a price for notification,
        /// then include a 'param changes' or item in the parameters and only send those.
        /// </summary>
        /// <param name="args">the event args from the lower layer (used primarily for the ControlStolenEvent time.)</param>
        /// <param name="item">the item not to be notified, in addition to the license object.</param>
        public virtual void DoNotify(EventArgs args, LogicalLicenseInfoItem item)
        {
            DoNotify(args, item, _property);
        }

        /// <summary>
        /// Notify with specified properties what has actually changed - subclasses that
        /// maintain more information in the notification don't have to reimplement any of this.
        /// </summary>
        /// <param name="args">the event args from the lower layer (used primarily for the ControlStolenEvent time.)</param>
        /// <param name="stateChanged">true if the availability state changed, false otherwise</param>
        /// <param name="versionChanged">true if the version changed, false otherwise</param>
        /// <param name="propertyChanged">true if the property changed, false otherwise</param>
        /// <param name="uiChanged">true if the overall UI value changed, false otherwise</param>
        public virtual void DoNotify(EventArgs args, bool stateChanged, bool versionChanged, bool propertyChanged, bool uiChanged)
        {
            // Only the highest-ranked change is reported, in the order state, property, version,
            // UI. Listeners receive the full info in every case.
            if (stateChanged)
            {
                DoNotify(args, LogicalLicenseInfoItem.State);
            }
            else if (propertyChanged)
            {
                DoNotify(args, LogicalLicenseInfoItem.Property);
            }
            else if (versionChanged)
            {
                DoNotify(args, LogicalLicenseInfoItem.Version);
            }
            else if(uiChanged)
            {
                DoNotify(args, LogicalLicenseInfoItem.EnablesUi);
            }
        }


        /// <summary>
        /// This method allows specialization subclasses to implement their own
        /// params info, and make sure it's filled in to worry about when returning
        /// it from this method.  
        /// </summary>
        /// <remarks>
        /// To ensure everything is actually correct, 
        /// a subclass must (in a non-virtual method, such as a constructor!) set 
        /// the params type by calling SetSpecializedParamsType, and show up in
        /// total only one place in the subclass hierarchy - which notification code
        /// calls which to figure out what to send in the specified args event.
        /// </remarks>
        public virtual void DoNotify(EventArgs args, LogicalLicenseInfoItem item, ILogicalLicensePropertyBase property)
        {
            ILogicalLicenseInfo liInfo = new LogicalLicenseInfo(
                this.m_feature, 
                this._version,
                this.m_status, 
                property,
                this.m_displayFeature,
                this.m_id);

            // The args are cast without a type check. Callers must pass
            // PhysicalLicenseChangedEventArgs, or the next line dereferences null.
            PhysicalLicenseChangedEventArgs phyArgs = args as PhysicalLicenseChangedEventArgs;
            LogicalLicenseEventType licEventType = TranslateEventType(phyArgs.EventType);
            var eventArgs = new LogicalLicenseChangedEventArgs(liInfo, item, licEventType);

            Notify(eventArgs);
        }

        /// <summary>
        /// Derived classes can override to change how the event args are sent.
        /// </summary>
        /// <param name="args">the arg information to use in the OnChanged signature.</param>
        public virtual void Notify(LogicalLicenseChangedEventArgs args)
        {
            if (Changed != null)
            {
                // The invocation list is copied before iteration. A handler removed inside the
                // loop therefore does not disturb the enumeration.
                Delegate[] invokeList = Changed.GetInvocationList();

                if (DebugSwitch.TraceVerbose)
                {
                    Trace.WriteLine(
                        string.Format("{0}.Notify() for {1} with {2} to be notified", this.GetType().Name, m_feature, invokeList.Length), 
                        DebugSwitch.DisplayName);
                }

                EventHandler eh = null;

                foreach (Delegate handler in invokeList)
                {
                    try
                    {
                        eh = handler as EventHandler;
                        // The feature string is passed as sender in place of this object.
                        eh(m_feature, args);
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine(e.Message);
                        // A listener that throws is unsubscribed, so it receives no later
                        // notifications. The remaining listeners are still called.
                        this.Changed -= eh;
                    }
                }
            }
        }
        #endregion // notify related code

        #region UI-enablement, HwAccess-enablement and some related helper methods

        /// <summary>
        /// Related to logical license UI enablement info.
        /// </summary>
        /// <param name="ui">ui type to be queried</param>
        /// <returns>true if UI is allowed to be != None, false otherwise</returns>
        public bool EnablesForUI(UiType ui)
        {
            bool enables = false;

            StringBuilder builder = new StringBuilder();

            lock (m_stateLock)
            {
                foreach (PhysicalLicenseKey key in m_dependentLicenseKeys.Keys)
                {
                    var license = GetPhysicalLicenseInfo(key);
                    if (license != null)
                    {
                        if (DebugSwitch.TraceVerbose)
                        {
                            builder.AppendLine("    " + license.StateSummary);
                        }

                        // Only Available licenses count toward UI, enhancement level and hardware
                        // access. Unvalidated or held licenses add nothing.
                        if (license.State != PhysicalLicenseState.Available)
                        {
                            continue;
                        }

                        switch (ui)
                        {
                            case UiType.Full:
                                {
                                    if ((license.EnablesUI & EnablesUiType.Full) != EnablesUiType.None)
                                    {
                                        enables = true;
                                    }
                                }
                                break;

                            case UiType.Constrained:
                                {
                                    if ((license.EnablesUI & EnablesUiType.Constrained) != EnablesUiType.None)
                                    {
                                        enables = true;
                                    }
                                }
                                break;

                        }

                        // The search stops at the first license that enables the UI. UI types
                        // other than Full and Constrained always return false.
                        if (enables)
                        {
                            break;
                        }
                    }
                }

                try
                {
                    if (!m_lastEnabledUiTable.ContainsKey(ui))
                    {
                        m_lastEnabledUiTable.Add(ui, enables);
                    }
                    else
                    {
                        m_lastEnabledUiTable[ui] = enables;
                    }
                }
                catch (Exception) 
                {
                    // Nothing to do... it was already registered
                }
            }

            if (DebugSwitch.TraceInfo)
            {
                Trace.WriteLine(
                    string.Format("{0}.EnablesForUI({1}) for '{2}' Avail={3} returning {4}{5}", this.GetType().Name, ui, m_feature,
                        m_status ? "Y" : "N",
                        enables, DebugSwitch.TraceVerbose ? ", based on:" : ""),
                    DebugSwitch.DisplayName);

                if (DebugSwitch.TraceVerbose)
                {
                    Trace.WriteLine(builder.ToString());
                }
            }

            return enables;
        }

        /// <summary>
        /// Related to logical license UI enablement info
        /// </summary>
        /// <returns>the maximum value of the hold-over rating of associated licenses</returns>
        public int MaxEnhancementLevel
        {
            get
            {
                // Starts at 0, so with no available dependent license the level reported is 0.
                int maxHoldOverLevel = 0;
                StringBuilder builder = new StringBuilder();
                lock (m_stateLock)
                {
                    foreach (PhysicalLicenseKey key in m_dependentLicenseKeys.Keys)
                    {
                        var license = GetPhysicalLicenseInfo(key);
                        if (license != null)
                        {
                            if (DebugSwitch.TraceVerbose)
                            {
                                builder.AppendLine("    " + license.StateSummary);
                            }

                            if (license.State != PhysicalLicenseState.Available)
                            {
                                continue;
                            }

                            if (license.EnhancementLevel > maxHoldOverLevel)
                            {
                                maxHoldOverLevel = license.EnhancementLevel;
                            }
                        }
                    }
                }

                if (DebugSwitch.TraceInfo)
                {
                    Trace.WriteLine(
                    string.Format("{0}.MaxEnhancementLevel for '{1}' Avail={2} returning {3}{4}", 
                        this.GetType().Name, m_feature,
                        m_status ? "Y" : "N",
                        maxHoldOverLevel == Int32.MaxValue ? "Max" : maxHoldOverLevel.ToString(), DebugSwitch.TraceVerbose ? ", based on:" : ""),
                        DebugSwitch.DisplayName);

                    if (DebugSwitch.TraceVerbose)
                    {
                        Trace.WriteLine(builder.ToString());
                    }
                }

                return maxHoldOverLevel;
            }
        }

        /// <summary>
        /// Related to logical license HW Access enablement info
        /// </summary>
        /// <returns>the value of the allowed hardwre access types.</returns>
        public HwAccessAllowedType HwAccessAllowed
        {
            get
            {
                HwAccessAllowedType allowed = HwAccessAllowedType.None;
                StringBuilder builder = new StringBuilder();
                lock (m_stateLock)
                {
                    foreach (PhysicalLicenseKey key in m_dependentLicenseKeys.Keys)
                    {
                        var license = GetPhysicalLicenseInfo(key);
                        if (license != null)
                        {
                            if (DebugSwitch.TraceVerbose)
                            {
                                builder.AppendLine("    " + license.StateSummary);
                            }

                            if (license.State != PhysicalLicenseState.Available)
                            {
                                continue;
                            }

                            // Hardware access is the union of the flags of all available dependent
                            // licenses. For example, one license granting flag A and another
                            // granting flag B together allow both A and B.
                            allowed |= license.EnablesHwAccess;
                        }
                    }
                }

                if (DebugSwitch.TraceInfo)
                {
                    Trace.WriteLine(
                    string.Format("{0}.HwAccessAllowed for '{1}' Avail={2} returning {3}{4}", 
                        this.GetType().Name, 
                        m_feature,
                        m_status ? "Y" : "N",
                        PhysicalLicenseEnumUtil.EnumToOrString(allowed),
                        DebugSwitch.TraceVerbose ? ", based on:" : ""),
                    DebugSwitch.DisplayName);

                    if (DebugSwitch.TraceVerbose)
                    {
                        Trace.WriteLine(builder.ToString());
                    }
                }

                return allowed;
            }
        }
        #endregion // UI-enablement and HwAccess-enablement related properties, and the few related helper methods.

        #region Subscription/unsubscription to the physical licensing layer

        /// <summary>
        /// Method to subscribe to change events in the physical license with the specified Id.
        /// </summary>
        /// <param name="id">The license string Id to subscribe to</param>
        /// <remarks>
        /// Note, subclasses may subscribe to specific IDs, or they can use the version
        /// that takes a feature and automatically subscribes to all valid Ids for that model.
        /// </remarks>
        protected void SubscribeToPhysicalLicense(PhysicalLicenseKey id)
        {
            if (DebugSwitch.TraceVerbose)
            {
                Trace.WriteLine(
                   string.Format("{0}.SubscribeToPhysicalLicense() subscribing to {1}", this.GetType().Name, id.ToString()),
                   DebugSwitch.DisplayName);
            }

            // Secure subscription passes this instance's PublicKeyToken, so the token must be set
            // before subscribing.
            if (SubscribeSecurely)
            {
                m_licenseHandler.SubscribeSecurelyToPhysicalLicense(id, this.OnChanged, this.PublicKeyToken);
            }
            else
            {
                m_licenseHandler.SubscribeToPhysicalLicense(id, this.OnChanged);
            }

            // A key is always recorded as subscribed. A key that was tracked earlier as
            // unsubscribed is upgraded to true.
            if (!m_dependentLicenseKeys.ContainsKey(id))
            {
                m_dependentLicenseKeys.Add(id, true);
            }
            else
            {
                if (!m_dependentLicenseKeys[id])
                {
                    m_dependentLicenseKeys[id] = true;
                }
            }
        }

        /// <summary>
        /// Method that subscribes to groups or specific ids requested by the logical license.  
        /// </summary>
        /// <param name="featureCategory">feature string, option base, or group id value to search for in the handler map</param>
        /// <param name="categoryType">enumeration describing how to interpret the feature string (default=exact)</param>
        /// <remarks>  
        /// This method assumes that much work has already been done by the logical license to
        /// ensure it is subscribing to the correct IDs (or group) for the current model,
        /// i.e. that any prefix has been added that needs to be added.
        /// </remarks>
        public virtual void Initialize(string featureCategory, GroupByEnum categoryType = GroupByEnum.LicenseOrTemplateId)
        {
            // This checks the value only in debug builds. In release, an empty feature makes
            // CreateGroup return null, and the Initialize overload that takes a group then fails
            // inside its try block.
            AssertUtil.DebugAssert(
                GetType().Name + ".Initialize()",
                !string.IsNullOrEmpty(featureCategory),
                "Feature must not be null or empty!");

            Initialize(CreateGroup(featureCategory, categoryType), true);
        }

        /// <summary>
        /// Method subscribes to all physical licenses in the IDs list 
        /// (search term + family members for this 'feature', and then
        /// updates the preferred ID with the available/valid selection out of those
        /// subscribed licenses - if none are valid, uses the first.
        /// </summary>
        public virtual void Initialize()
        {
            // first init the prerequisites...
            foreach (var prerequisite in _physLicPreReqGroups.Values)
            {
                // Prerequisites are subscribed before the main entries. Change events raised
                // during the main subscription can then already evaluate the prerequisite state.
                if (!prerequisite.SubscribedToGroup)
                {
                    prerequisite.FindAndSubscribe();
                }
            }

            // then add the other subscriptions filters
            foreach (var entry in this._physLicGroupList)
            {
                Initialize(entry, false);
            }

            // Now update who is the "preferred Id" because we've subscribed to all
            // the license group contributors and they may have changed due to an Add event.
            UpdateId();

            if (DebugSwitch.TraceInfo)
            {
                List<string> lines = new List<string>();
                StringBuilder builder = new StringBuilder();
                bool addDelimiter = true;
                int count=0;

                builder.AppendFormat("{0}.Initialize() done for {1}, ID='{2}', Subscribed: ", this.GetType().Name, m_feature, m_id);
                foreach (KeyValuePair<PhysicalLicenseKey, bool> item in m_dependentLicenseKeys)
                {
                    if (item.Value)
                    {
                        // Trace lines wrap once the line passes 100 characters. The continuation
                        // line starts with an indent and no leading delimiter.
                        if (builder.Length > 100)
                        {
                            builder.Append(",");
                            lines.Add(builder.ToString());
                            builder.Clear();
                            builder.Append("    ");
                            addDelimiter = true;
                        }

                        if (addDelimiter)
                        {
                            addDelimiter = false;
                        }
                        else if (builder.Length > 0)
                        {
                            builder.Append(", ");
                        }
                        builder.Append(item.Key.ToString());
                        count++;
                    }
                }

                if (count == 0)
                {
                    builder.Append("<none>");
                }

                if (builder.Length > 0)
                {
                    lines.Add(builder.ToString());
                }

               Trace.WriteLine(string.Join(Environment.NewLine, lines), DebugSwitch.DisplayName);
                
            }
        }

        /// <summary>
        /// Method that subscribes to groups or specific ids requested by the logical license.  
        /// </summary>
        /// <remarks>  
        /// The ID is only updated when <paramref name="updateId"/> is true.
        /// </remarks>
        protected void Initialize(PhysicalLicenseSearchEntry group, bool updateId)
        {
            AssertUtil.DebugAssert(
                GetType().Name + ".Initialize()",
                group != null,
                "Group must not be null or empty!");

            try
            {
                // An entry registered earlier under the same search id is reused, so an entry is
                // never subscribed twice.
                if (!this._physLicGroupByName.ContainsKey(group.SearchId))
                {
                    AddId(group);
                }
                else
                {
                    group = _physLicGroupByName[group.SearchId];
                }

                if (DebugSwitch.TraceInfo)
                {
                    Trace.WriteLine(
                        string.Format("{0}.Initialize({1}) for {2}", this.GetType().Name, group.Name, m_feature),
                        DebugSwitch.DisplayName);
                }

                if (!group.SubscribedToGroup)
                {
                    group.FindAndSubscribe();
                    if (updateId)
                    {
                        // See if any others are available...
                        this.UpdateId();
                    }
                }
            }
            catch (Exception)
            {
                // just ignore it if we can't initialize a license - another one will inform of availability
            }
        }

        public virtual void Dispose()
        {
            // Only keys marked true were subscribed to the handler. Placeholder keys marked false
            // are cleared without an unsubscribe call.
            foreach (var key in m_dependentLicenseKeys.Keys)
            {
                if (m_dependentLicenseKeys[key])
                {
                    m_licenseHandler.UnSubscribeSecurelyFromPhysicalLicense(key, this.OnChanged, this.PublicKeyToken);
                }
            }
            m_dependentLicenseKeys.Clear();

            foreach (var key in m_prerequisiteLicenseKeys.Keys)
            {
                if (m_prerequisiteLicenseKeys[key])
                {
                    m_licenseHandler.UnSubscribeSecurelyFromPhysicalLicense(key, this.OnChanged, this.PublicKeyToken);
                }
            }
            m_prerequisiteLicenseKeys.Clear();

            foreach (PhysicalLicenseSearchEntry entry in _physLicGroupList)
            {
                entry.UnsubscribeFromGroup();
            }
            _physLicGroupList.Clear();
        }
        #endregion // subscription/unsubscription methods


        #region Static and "everyone gets one of these" data members for a single AppDomain

        // This trace switch is NOT readonly because unit tests need to modify it.
        private static TraceSwitch _debug = new DiagTraceSwitch(
            "LogicalLicense", 
            "Control debug output from LogicalLicense instances");

        protected static IMessageService m_messageService = null;
        protected static ISAResourceManager m_resourceManager = null;
        protected static ILicenseHandler m_licenseHandler = null;
        #endregion

        #region Non-static per-instance member data
        private bool m_status;
        private readonly ILogicalLicensePropertyBase _property;
        private readonly LogicalLicenseEvaluatorBase _evaluator;
        private string m_publicKeyToken;
        private string m_feature = string.Empty;
        private int m_physLicIdIndex = -1;
        private PhysicalLicenseVersion _version = new PhysicalLicenseVersion(PhysicalLicenseVersion.DefaultVersion);
        private string m_displayFeature = string.Empty;
        private string m_id = string.Empty;
        private List<PhysicalLicenseSearchEntry> _physLicGroupList = new List<PhysicalLicenseSearchEntry>();
        private SortedDictionary<string, PhysicalLicenseSearchEntry> _physLicGroupByName = new SortedDictionary<string, PhysicalLicenseSearchEntry>();
        private SortedDictionary<string, PhysicalLicensePrereqSearchEntry> _physLicPreReqGroups = new SortedDictionary<string, PhysicalLicensePrereqSearchEntry>();
        protected string m_modelNumber = string.Empty;
        protected object m_stateLock = new object();
        protected SortedList<PhysicalLicenseKey, bool> m_prerequisiteLicenseKeys = new SortedList<PhysicalLicenseKey, bool>();
        private SortedList<PhysicalLicenseKey, bool> m_dependentLicenseKeys = new SortedList<PhysicalLicenseKey, bool>();
        private SortedDictionary<UiType, bool> m_lastEnabledUiTable = new SortedDictionary<UiType, bool>();

        protected class PhysicalLicenseSearchEntry : ILogicalLicenseId, IComparable<PhysicalLicenseSearchEntry>
        {
            protected LogicalLicenseBase _parent;
            private IPhysicalLicense _foundIdLicense;
            private IPhysLicenseSearchFilter _filterAsAltId;
            private IPhysicalLicense _preferredIdLicense;

            protected IEnumerable<IPhysLicenseSearchFilter> AdditionalFilters { get; private set; }

            public PhysicalLicenseSearchEntry(
                LogicalLicenseBase parent,
                string searchId,
                GroupByEnum searchType, bool usesOption,
                IPhysLicenseSearchFilter additionalFilter)
                : this(parent, searchId, searchType, usesOption, new IPhysLicenseSearchFilter[] { additionalFilter })
            {
            }

            private SortedList<PhysicalLicenseKey, bool> _subscribedLicenses = new SortedList<PhysicalLicenseKey, bool>();

            /// <summary>
            /// Constructor: initialize all the const props and initialize the change state to false
            /// </summary>
            /// <param name="parent">the entry that contains links to subscribed list.</param>
            /// <param name="searchId">the string to search for in the handler's map.</param>
            /// <param name="searchType">how to interpret the search ID.</param>
            /// <param name="usesOption">whether or not the best/highest ID in this category uses an option</param>
            /// <param name="additionalFilters">any filters to be applied to the initial searching.</param>
            public PhysicalLicenseSearchEntry(
                LogicalLicenseBase parent,
                string searchId, 
                GroupByEnum searchType, bool usesOption,
                IEnumerable<IPhysLicenseSearchFilter> additionalFilters = null)
            {
                _parent = parent;
                _foundIdLicense = null;

                AdditionalFilters = additionalFilters;
                SearchId = searchId;
                SearchType = searchType;
                FoundIdUsesOption = usesOption;
                FoundValidLicenses = false;

                if (AdditionalFilters != null)
                {
                    foreach (var filter in AdditionalFilters)
                    {
                        // The first filter that can act as an id names this entry in Name and in
                        // GetIdText.
                        if (filter.CanBeId)
                        {
                            _filterAsAltId = filter;
                            break;
                        }
                    }
                }
            }

            public string Name
            {
                get
                {
                    return string.Format("[{0}]{1}", SearchType, _filterAsAltId == null ? SearchId : _filterAsAltId.Name);
                }
            }

            public string SearchId
            {
                get;
                private set;
            }

            public GroupByEnum SearchType
            {
                get;
                private set;
            }

            public string FoundId
            {
                get
                {
                    return GetIdText(_foundIdLicense);
                }
            }

            public bool FoundIdUsesOption
            {
                get;
                private set;
            }

            public bool FoundValidLicenses
            {
                get;
                private set;
            }

            public int Priority
            {
                get;
                set;
            }

            public bool SubscribedToGroup
            {
                get;
                private set;
            }

            string ILogicalLicenseId.Feature 
            { 
                get 
                { 
                    return _parent.Feature; 
                } 
            }

            /// <summary>
            /// Find the license in the handler's search structure (by group method - will get newer ones in the future)
            /// and subscribe to the license, immediately evaluating that license.
            /// </summary>
            public virtual void FindAndSubscribe()
            {
                lock (_parent.m_stateLock)
                {
                    // The group subscription is made only once, under the parent's lock. The
                    // licenses already installed are then listed and subscribed outside the lock.
                    if (!SubscribedToGroup)
                    {
                        LogicalLicenseBase.m_licenseHandler.SubscribeToPhysicalLicenseGroup(SearchId, SearchType, OnGroupChanged);
                        SubscribedToGroup = true;
                    }
                }

                PhysicalLicenseKey[] licenses = LogicalLicenseBase.m_licenseHandler.GetPhysicalLicenseList(SearchId, SearchType);

                if (licenses.Length == 0)
                {
                    return;
                }

                foreach (PhysicalLicenseKey key in licenses)
                {
                    // Only find the ones that pass the filter...
                    if (PassesFilters(key))
                    {
                        SubscribeToLicense(key);
                    }
                }
            }

            public void UnsubscribeFromGroup()
            {
                lock (_parent.m_stateLock)
                {
                    if (SubscribedToGroup)
                    {
                        LogicalLicenseBase.m_licenseHandler.UnSubscribeToPhysicalLicenseGroup(SearchId, OnGroupChanged);
                        SubscribedToGroup = false;
                    }
                }

            }
            /// <summary>
            /// This method updates the location in the callers list where the higher
            /// values of the id list occur - lower indices have higher values until
            /// it finds one that's acceptable, making "is better than" far easier to implement.  
            /// <para>
            /// The method saves the physical
            /// license selected — if any were available and valid — and if 
            /// there is no found license, the application continues to find the valid license with the
            /// best index ("score") in the index list.  As a consequence, Option
            /// licenses have precedence over Generation-aggregate licenses, etc.
            /// </para>
            /// </summary>
            /// <returns>the preferred Id text for this physical license entry.</returns>
            public string UpdateFoundId()
            {
                FoundValidLicenses = false;
                var licenses = LogicalLicenseBase.m_licenseHandler.GetPhysicalLicenseList(SearchId, SearchType);

                if (licenses.Length == 0)
                {
                    return FoundId;
                }

                // The found license is cleared only when the group is non-empty. With no licenses,
                // the previous found id is kept, and FoundValidLicenses has already been reset to
                // false.
                _foundIdLicense = null;

                // This prevents multiple physical licenses/options for a given feature 
                // using different options from winning over the "preferred" choice.
                // Other choices will be selected only of there is no preferred choice.
                // The calling context will still register "sunscriptions" for licenses dependent
                // upon other options - or logical feature dependencies.
                foreach (PhysicalLicenseKey key in licenses)
                {
                    var license = LogicalLicenseBase.m_licenseHandler.GetPhysicalLicenseInfo(key) as IPhysicalLicense;
                    if (license != null)
                    {
                        UpdateFoundId(license, true);
                        if (FoundIsPreferredId)
                        {
                            break;
                        }
                    }
                }

                if (_foundIdLicense == null)
                {
                    foreach (PhysicalLicenseKey key in licenses)
                    {
                        var license = LogicalLicenseBase.m_licenseHandler.GetPhysicalLicenseInfo(key) as IPhysicalLicense;
                        if (license != null)
                        {
                            UpdateFoundId(license, false);
                        }
                    }
                }


                return FoundId;
            }

            /// <summary>
            /// Test to see whether an entry given feature will use the resulting Id.
            /// </summary>
            /// <param name="feature">the physical license feature to check.</param>
            /// <returns>whether or not the entry would provide Id for that feature.</returns>
            public bool EnablesFeature(string feature)
            {
                var finder = InstrumentServiceProvider.GetService<IFeatureToFeatureData>();
                if (finder == null)
                {
                    return false; // no service available
                }

                var templateData = finder.FindFeature(feature);

                // Each search type is checked in turn, and any one match is enough. A search type
                // with several flags set can match in more than one way.
                if ((SearchType.IsSet(GroupByEnum.LicenseBaseId)) && (SearchId.Equals(templateData.BaseId, StringComparison.InvariantCultureIgnoreCase)))
                {
                    return true;
                }

                if ((SearchType.IsSet(GroupByEnum.TemplateId)) && (SearchId.Equals(feature, StringComparison.InvariantCultureIgnoreCase)))
                {
                    return true;
                }

                if ((SearchType.IsSet(GroupByEnum.LicenseGroupId)) && (SearchId.Equals(templateData.LicenseGroupId, StringComparison.InvariantCultureIgnoreCase)))
                {
                    return true;
                }

                if (SearchType.IsSet(GroupByEnum.LicenseId))
                {
                    StringBuilder builder = new StringBuilder();
                    if (templateData.UsesPrefix)
                    {
                        builder.Append(templateData.Prefix);
                    }
                    builder.Append(templateData.BaseId);
                    if (templateData.UsesGeneration)
                    {
                        builder.Append(templateData.Generation);
                    }

                    string idbase = builder.ToString();
                    if (SearchId.Equals(idbase, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }

                // Generation aggregates match by prefix. For example, a search id "ABC" matches a
                // feature "ABCB-FP".
                if ((SearchType.IsSet(GroupByEnum.GenerationAggregateId)) && (feature.StartsWith(SearchId, StringComparison.InvariantCultureIgnoreCase)))
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Summary of the key info about the licensing "tracker" pair
            /// </summary>
            /// <returns>a summary string</returns>
            public override string ToString()
            {
                StringBuilder licenses = new StringBuilder();
                foreach (var item in _subscribedLicenses.Keys)
                {
                    if (licenses.Length > 0)
                    {
                        licenses.Append("|");
                    }
                    licenses.Append(item.Feature);
                }

                return string.Format("{0}, Found={1}, ID={2}, Priority={3}, Features={4}",
                    Name,
                    FoundValidLicenses ? "Y" : "N",
                    this._foundIdLicense == null ? "<null>" : FoundId,
                    Priority,
                    licenses.Length == 0 ? "<none>" : licenses.ToString());
            }

            /// <summary>
            /// IComparable IF to sort a list of Ids
            /// </summary>
            /// <param name="other">the entry to compare with</param>
            /// <returns>-1, 0 or 1, as is common with comparers</returns>
            public int CompareTo(PhysicalLicenseSearchEntry other)
            {
                // Entries are ordered by search id only, not by priority.
                return this.SearchId.CompareTo(other.SearchId);
            }

            /// <summary>
            /// Return the sorted list of physical licenses subscribed to, if it exists
            /// </summary>
            protected virtual SortedList<PhysicalLicenseKey, bool> ParentSubscribedLicenses
            {
                get
                {
                    return _parent.m_dependentLicenseKeys;
                }
            }

            /// <summary>
            /// Property indicates whether or not the entry has the preferred key
            /// </summary>
            protected bool FoundIsPreferredId
            {
                get
                {
                    if (_preferredIdLicense == null)
                    {
                        return false;
                    }

                    if (_foundIdLicense == null)
                    {
                        return false;
                    }

                    // read, we've found the *one* we're looking for.
                    return _preferredIdLicense.Feature.Equals(_foundIdLicense.Feature);
                }
            }

            /// <summary>
            /// Update the group to indicate that the group as a whole has been updated.
            /// </summary>
            /// <param name="groupId">the updated group</param>
            /// <param name="licKey">the license key that was added/removed</param>
            /// <param name="license">the license itself, if it's an ADD event.</param>
            /// <param name="eventType">the event type just for discretion's sake</param>
            private void OnGroupChanged(
                string groupId, 
                PhysicalLicenseKey licKey, 
                IPhysicalLicense license, 
                PhysicalLicenseEventType eventType)
            {
                if ((string.IsNullOrEmpty(groupId)) || (licKey == null))
                {
                    return;
                }

                if (!groupId.Equals(SearchId, StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }

                lock (_parent.m_stateLock)
                {
                    // A Changed group event is handled like a removal, so the license is
                    // unsubscribed here. Resubscription happens only through a later Added event
                    // or another FindAndSubscribe.
                    if ((eventType == PhysicalLicenseEventType.Removed) || (eventType == PhysicalLicenseEventType.Changed))
                    {
                        UnsubscribeFromLicense(licKey, license);
                    }
                    else if ((eventType == PhysicalLicenseEventType.Added) && (PassesFilters(licKey, license)))
                    {
                        if (!ParentSubscribedLicenses.ContainsKey(licKey))
                        {
                            if (LogicalLicenseBase.DebugSwitch.TraceVerbose)
                            {
                                Trace.WriteLine(
                                    string.Format("{0}[{1}].[{2}] subscribing to {3}", _parent.GetType().Name, _parent.Feature, SearchId, licKey),
                                    LogicalLicenseBase.DebugSwitch.DisplayName);
                            }

                            // Added licenses are hooked directly through their Changed event, not
                            // through the handler's secure subscription.
                            license.Changed += _parent.OnChanged;
                            UpdateSubscribedLists(licKey, true);

                            // Do not let this thread take too long...
                            Task.Factory.StartNew(() =>
                            {
                                // Be sure it's still here post-notify delivery...
                                if (LogicalLicenseBase.m_licenseHandler.IsLicenseInstalled(licKey.ToString(), GroupByEnum.Feature))
                                {
                                    _parent.OnChanged(licKey, new PhysicalLicenseChangedEventArgs(license, eventType));
                                }
                            });
                        }
                    }
                }
            }

            /// <summary>
            /// Method to determine if a license passes the set of filters specified by the user.
            /// </summary>
            /// <param name="key">the license to investigate for inclusion</param>
            /// <param name="physLic">an optional license object, if we have it already</param>
            /// <returns>true of the license passes, false otherwise</returns>
            private bool PassesFilters(PhysicalLicenseKey key, IPhysicalLicense physLic = null)
            {
                if (physLic == null)
                {
                    physLic = LogicalLicenseBase.m_licenseHandler.GetPhysicalLicenseInfo(key) as IPhysicalLicense;
                }
                if (physLic == null)
                {
                    return false;
                }

                if (_parent.FilterOutLicense(physLic.FeatureData))
                {
                    if (LogicalLicenseBase.DebugSwitch.TraceVerbose)
                    {
                        Trace.WriteLine(
                            string.Format("{0}[{1}].[{2}] filtering out (not subscribing to) {3}", _parent.GetType().Name, _parent.Feature, SearchId, key),
                            LogicalLicenseBase.DebugSwitch.DisplayName);
                    }
                    return false;
                }

                // Is the license signed with the right token file?
                if (physLic.PublicKeyToken != _parent.PublicKeyToken)
                {
                    if (LogicalLicenseBase.DebugSwitch.TraceVerbose)
                    {
                        Trace.WriteLine(
                            string.Format("{0}[{1}].[{2}] license has an invalid public key token, filtering out (not subscribing to) {4}", 
                                _parent.GetType().Name, _parent.Feature, SearchId, physLic.TemplateData.Prefix, key),
                            LogicalLicenseBase.DebugSwitch.DisplayName);
                    }
                    return false;
                }

                // If the logical license can be applied to a model family with different prefix options.
                // then filter out licenses with a prefix relevant to a different model...
                if ((physLic.TemplateData.UsesPrefix) && 
                    (!physLic.TemplateData.PrefixIsDynamic) &&
                    (!PhysLicNamingConventions.ModelUsesPrefix(physLic.TemplateData.Prefix)))
                {
                    if (LogicalLicenseBase.DebugSwitch.TraceVerbose)
                    {
                        Trace.WriteLine(
                            string.Format("{0}[{1}].[{2}] model does not support prefix {3}, filtering out (not subscribing to) {4}",
                                _parent.GetType().Name, _parent.Feature, SearchId, physLic.TemplateData.Prefix, key),
                            LogicalLicenseBase.DebugSwitch.DisplayName);
                    }
                    return false;
                }

                if ((physLic.TemplateData.UsesHwAccessType) && 
                    (!physLic.TemplateData.HwAccessTypeIsDynamic) && 
                    (!PhysLicNamingConventions.ModelUsesHwAccessCode(physLic.TemplateData.HwAccessType)))
                {
                    if (LogicalLicenseBase.DebugSwitch.TraceVerbose)
                    {
                        Trace.WriteLine(
                            string.Format("{0}[{1}].[{2}] model does not support HW Access type {3}, filtering out (not subscribing to) {4}",
                                _parent.GetType().Name, _parent.Feature, SearchId, physLic.TemplateData.HwAccessType, key),
                            LogicalLicenseBase.DebugSwitch.DisplayName);
                    }
                    return false;
                }

                // for anything other than those items that do not require validation,
                // we need to validate this license.
                if (RequiresValidation(physLic))
                {
                    // N.B do this synchronously.
                    physLic.Validate();
                }

                // Now apply any additional filters to see if something should be expressly removed.
                if (AdditionalFilters != null)
                {
                    foreach (var filter in AdditionalFilters)
                    {
                        if (!filter.PassesFilter(physLic))
                        {
                            if (LogicalLicenseBase.DebugSwitch.TraceVerbose)
                            {
                                Trace.WriteLine(
                                    string.Format("{0}[{1}].[{2}] failed filter '{3}', filtering out (not subscribing to) {4}",
                                        _parent.GetType().Name, _parent.Feature, SearchId, filter.Name, key),
                                    LogicalLicenseBase.DebugSwitch.DisplayName);
                            }
                            return false;
                        }
                    }
                }

                // Filtering has a side effect. The first available license that passes all filters
                // is recorded as found, and the entry is marked valid.
                if ((physLic.State == PhysicalLicenseState.Available) && (!FoundValidLicenses))
                {
                    // Got a valid license during the "negative license" case pass.
                    UpdateFoundId(physLic, true);
                    FoundValidLicenses = true;
                }

                return true;
            }

            /// <summary>
            /// Subscribe securely to a physical license.
            /// </summary>
            /// <param name="key">the license to subscribe to</param>
            protected virtual bool SubscribeToLicense(PhysicalLicenseKey key)
            {
                bool wasSubscribed = false;
                lock (_parent.m_stateLock)
                {
                    // A key is subscribed when it is new or was only tracked as a placeholder. A
                    // key that is already subscribed is left unchanged, and false is returned.
                    if ((!ParentSubscribedLicenses.ContainsKey(key)) || (!ParentSubscribedLicenses[key]))
                    {
                        if (LogicalLicenseBase.DebugSwitch.TraceVerbose)
                        {
                            Trace.WriteLine(
                                string.Format("{0}[{1}].[{2}] subscribing to {3}", _parent.GetType().Name, _parent.Feature, SearchId, key),
                                LogicalLicenseBase.DebugSwitch.DisplayName);
                        }

                        if (_parent.SubscribeSecurely)
                        {
                            LogicalLicenseBase.m_licenseHandler.SubscribeSecurelyToPhysicalLicense(key, _parent.OnChanged, _parent.PublicKeyToken);
                        }
                        else
                        {
                            LogicalLicenseBase.m_licenseHandler.SubscribeToPhysicalLicense(key, _parent.OnChanged);
                        }

                        UpdateSubscribedLists(key, true);
                        wasSubscribed = true;
                    }
                }

                return wasSubscribed;
            }

            /// <summary>
            /// Unsubscribe from a license using the "insecure" unsubscribe method, and
            /// remove it from the subscribed list of physical licenses.
            /// </summary>
            /// <param name="licKey">the key</param>
            /// <param name="license">
            /// the license itself for this instance, if it is available - guarantees that no race condition
            /// can cause a license that does not pass filters to be subscribed to in the window between the
            /// ADD/"is it valid?" check and the new UnsubscribeTo... call to unsubscribe it.  This must
            /// be passed (if not null) or this null check will not be inexed in the unsubscription step of the unsub call.
            /// </param>
            /// <remarks>Always unsubscribes, even when unnecessary, because no
            /// event should be received, and the data-key collection can be maintained as a result.
            /// </remarks>
            protected virtual void UnsubscribeFromLicense(PhysicalLicenseKey licKey, IPhysicalLicense license)
            {
                // Non-prerequisite keys are removed from the parent's table, not just marked
                // false. The local list then follows that removal.
                if ((ParentSubscribedLicenses.ContainsKey(licKey) && ParentSubscribedLicenses[licKey]))
                {
                    if (license != null)
                    {
                        license.Changed -= _parent.OnChanged;
                    }
                    ParentSubscribedLicenses.Remove(licKey);
                }

                UpdateLocalSubscribedList(licKey);
            }
        
            /// <summary>
            /// Method updates the parents collection of subscribed licenses (which could
            /// include prerequisites or general licenses), and then the local (per parent,
            /// per Id entry) dictionary of licenses.
            /// </summary>
            /// <param name="key">the license</param>
            /// <param name="value">the value to assign</param>
            protected void UpdateSubscribedLists(PhysicalLicenseKey key, bool value)
            {
                // A flag that is already true is never set back to false here. Unsubscribing has
                // to go through removal or the prerequisite override.
                if (!ParentSubscribedLicenses.ContainsKey(key))
                {
                    ParentSubscribedLicenses.Add(key, value);
                }
                else if (!ParentSubscribedLicenses[key])
                {
                    ParentSubscribedLicenses[key] = value;
                }

                UpdateLocalSubscribedList(key);
            }

            /// <summary>
            /// Method to update third "layer" of storage: the entry's 
            /// understanding of whether or not the licenses from this entry
            /// are validly subscribed.
            /// </summary>
            /// <param name="key">key of license whose status is being stored</param>
            protected void UpdateLocalSubscribedList(PhysicalLicenseKey key)
            {
                // The local list mirrors the parent's table for this key: it is removed, added or
                // updated to match.
                if (!ParentSubscribedLicenses.ContainsKey(key))
                {
                    if (_subscribedLicenses.ContainsKey(key))
                    {
                        _subscribedLicenses.Remove(key);
                    }
                    return;
                }
                else if (!_subscribedLicenses.ContainsKey(key))
                {
                    _subscribedLicenses.Add(key, ParentSubscribedLicenses[key]);
                    return;
                }
                else if (_subscribedLicenses[key] != ParentSubscribedLicenses[key])
                {
                    _subscribedLicenses[key] = ParentSubscribedLicenses[key];
                }
            }

            /// <summary>
            /// Update the found ID
            /// </summary>
            /// <param name="physLic">the license conformation to be updated</param>
            /// <param name="validOnly">whether or not only a valid license may update the entry</param>
            private void UpdateFoundId(IPhysicalLicense physLic, bool validOnly)
            {

                lock (_parent.m_stateLock)
                {
                    if (physLic == null)
                    {
                        return;
                    }

                    if (AdditionalFilters != null)
                    {
                        foreach (var filter in AdditionalFilters)
                        {
                            if (!filter.PassesFilter(physLic))
                            {
                                return;
                            }
                        }
                    }

                    // for anything other than those items that do not require validation,
                    // we need to validate this license.
                    if (RequiresValidation(physLic))
                    {
                        // N.B do this synchronously.
                        physLic.Validate();
                    }

                    var isValid = physLic.IsValid();
                    if (isValid)
                    {
                        FoundValidLicenses = true;
                    }

                    // When a license that was the current choice has just become invalid, the full
                    // search runs again. That search can call back into this method, and
                    // re-entering the lock is fine because the same thread holds it.
                    if ((validOnly) && (!isValid))
                    {
                        if (_foundIdLicense == physLic)
                        {
                            // This one was found, but it's just gone invalid,
                            // so update the ID to find the next-best match.
                            UpdateFoundId();
                        }
                        return;
                    }

                    // Now we know the item in question is valid according
                    // to what this parameter "means" in this context.

                    if (_preferredIdLicense != null)
                    {
                        // We will choose the Option, and keep the logical license in line
                        // with the option that's actually available.
                        if (physLic.Feature == _preferredIdLicense.Feature)
                        {
                            _foundIdLicense = _preferredIdLicense;
                            return;
                        }
                    }

                    if (_foundIdLicense == null)
                    {
                        _foundIdLicense = physLic;
                        return;
                    }

                    if (_foundIdLicense == physLic)
                    {
                        return;
                    }

                    // Return if they're the same "kind" of license (i.e. same Id type)
                    var foundId = FoundId;
                    var newId = GetIdText(physLic);

                    // Licenses that produce the same id text count as equal, so the first one
                    // found stays. For example, two versions of the same option-less id never
                    // replace each other.
                    if (foundId == newId)
                    {
                        // This license didn't change the text, so no action is necessary - it's either
                        // the same thing, or just changed one parameter in the ID that only matters at
                        // the license level
                        return;
                    }

                    // Now do the comparison of how the id "composition" fits/indexes into the three 
                    // important values (at least) of the id (prefix, license core, generation)

                    if ((_foundIdLicense.TemplateData.UsesGeneration) &&
                        (physLic.TemplateData.UsesGeneration))
                    {
                        // A later generation letter wins. For example, generation "B" replaces
                        // "A"; if both use the same generation, version decides next.
                        var cmp = physLic.TemplateData.Generation.CompareTo(_foundIdLicense.TemplateData.Generation);

                        // The comparison is reversed since it's "A before B" or vice-versa...
                        if (cmp > 0)
                        {
                            _foundIdLicense = physLic;
                            return;
                        }
                        else if (cmp < 0)
                        {
                            return;
                        }
                    }

                    // Well, the generation remains the same, so this is a straight license comparison -
                    // the license with the higher version number should win.
                    if (_foundIdLicense.Key.VersionAsDouble < physLic.Key.VersionAsDouble)
                    {
                        _foundIdLicense = physLic;
                        return;
                    }

                    if ((_foundIdLicense.TemplateData.UsesPrefix) &&
                        (physLic.TemplateData.UsesPrefix))
                    {
                        // We know it's not the same, or we wouldn't be in this code
                        // now - so now we just need to know if it's "better" for this machine
                        // (i.e. an S-series license definitely should win over an X-Series)
                        if (_foundIdLicense.TemplateData.Prefix != physLic.TemplateData.Prefix)
                        {
                            // Among differing prefixes, the one that appears first in the model's
                            // ordered prefix list wins. If neither appears in the list, the
                            // current choice stays.
                            foreach (var prefix in PhysLicNamingConventions.ModelApplicationPrefixList)
                            {
                                if (prefix == _foundIdLicense.TemplateData.Prefix)
                                {
                                    return;
                                }

                                if (prefix == physLic.TemplateData.Prefix)
                                {
                                    _foundIdLicense = physLic;
                                    return;
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Very simple method to determine whether or not a previously-unvalidated license must be
            /// validated before we can determine its full suitability.
            /// </summary>
            /// <param name="physLic">the license object to consider</param>
            private static bool RequiresValidation(IPhysicalLicense physLic)
            {
                // Only Unvalidated licenses are validated before use. Others keep their current
                // state.
                PhysicalLicenseState state = physLic.State;
                if (state == PhysicalLicenseState.Unvalidated)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Method to find the license ID based on the license in question.
            /// </summary>
            /// <param name="license">the license object whose Id we should return, if we can</param>
            /// <returns>the Id text</returns>
            private string GetIdText(IPhysicalLicense license)
            {
                if (license == null)
                {
                    // With no license, a group entry that has an id-capable filter reports the
                    // filter name in place of the raw group id.
                    if ((SearchType == GroupByEnum.LicenseGroupId) && (_filterAsAltId != null))
                    {
                        return _filterAsAltId.Name;
                    }

                    return SearchId;
                }

                // A set value tells us to just return the feature itself
                if (FoundIdUsesOption)
                {
                    return license.Feature;
                }

                // otherwise, build the ID
                StringBuilder builder = new StringBuilder();
                if (license.FeatureData.UsesPrefix)
                {
                    builder.Append(license.FeatureData.Prefix);
                }

                // same for base and generation...
                builder.Append(license.FeatureData.BaseId);
                if (license.FeatureData.UsesGeneration)
                {
                    builder.Append(license.FeatureData.Generation);
                }

                return builder.ToString();
            }

            /// <summary>
            /// Set the preferred ID value, if the incoming license
            /// is available and "enables our feature."
            /// </summary>
            /// <param name="license">the option license</param>
            public void SetPreferredId(IPhysicalLicenseInfo license)
            {
                // The preferred id is only taken from an available license that this entry covers.
                // Otherwise the call does nothing.
                if ((license.State == PhysicalLicenseState.Available) &&
                    (EnablesFeature(license.Feature)))
                {
                    var pLic = license as IPhysicalLicense;
                    if (pLic != null)
                    {
                        this._preferredIdLicense = pLic;
                        this._foundIdLicense = pLic;
                    }
                }
            }
        }

        /// <summary>
        /// Lightweight struct to hold the important values about prerequisite licenses
        /// </summary>
        protected class PhysicalLicensePrereqSearchEntry : PhysicalLicenseSearchEntry
        {
            public PhysicalLicensePrereqSearchEntry(
                LogicalLicenseBase parent,
                string searchId,
                GroupByEnum searchType, bool usesOption,
                IPhysLicenseSearchFilter additionalFilter)
                : this(parent, searchId, searchType, usesOption, new IPhysLicenseSearchFilter[] { additionalFilter })
            {
            }

            public PhysicalLicensePrereqSearchEntry(
                LogicalLicenseBase parent,
                string searchId,
                GroupByEnum searchType,
                bool usesOption,
                IEnumerable<IPhysLicenseSearchFilter> additionalFilters = null)
                : base(parent, searchId, searchType, usesOption, additionalFilters)
            {
            }

            /// <summary>
            /// Override the subscription method to push unisntalled features into the
            /// data being tracked - so installation is (again) "properly" tracked.
            /// </summary>
            public override void FindAndSubscribe()
            {
                base.FindAndSubscribe();

                if (FeatureToFeatureData.Instance.ContainsLicenseGroup(SearchId))
                {
                    foreach (var template in FeatureToFeatureData.Instance.GetIdsForLicenseGroup(SearchId))
                    {
                        if (!PassesAdditionalFilters(template))
                        {
                            // Do not add to installed licenses cache.
                            continue; // failed an additional filter, try the next one!
                        }

                        foreach (var feature in FeatureToFeatureData.Instance.GetFeaturesForFeatureData(template))
                        {
                            // For standard-option templates, only features ending in "FP" are
                            // tracked. Templates without standard options track every feature.
                            if ((!template.UsesStandardOptions) || (feature.EndsWith("FP")))
                            {
                                AddUninstalledFeatures(feature);
                            }
                        }
                    }
                }
                else if (FeatureToFeatureData.Instance.ContainsID(SearchId))
                {
                    var template = FeatureToFeatureData.Instance[SearchId];
                    if (!PassesAdditionalFilters(template))
                    {
                        // do not track this ID.
                        return;
                    }

                    foreach (var feature in FeatureToFeatureData.Instance.GetFeaturesForFeatureData(template))
                    {
                        if ((!template.UsesStandardOptions) || (feature.EndsWith("FP")))
                        {
                            AddUninstalledFeatures(feature);
                        }
                    }
                }
                else if (FeatureToFeatureData.Instance.ContainsFeature(SearchId))
                {
                    // A feature named directly skips the additional filters.
                    AddUninstalledFeatures(SearchId);
                    // do not check the additional filters, 
                    // as this is a prerequisite on a feature directly, which already leaves out random options.
                    // if the scripter wants to add limits, they can use the group or the template id.
                }
            }

            private bool PassesAdditionalFilters(IPhysLicFeatureTemplateData data)
            {
                if (AdditionalFilters == null)
                {
                    return true;
                }

                foreach (var filter in AdditionalFilters)
                {
                    if (!filter.PassesFilter(data))
                    {
                        if (LogicalLicenseBase.DebugSwitch.TraceVerbose)
                        {
                            Trace.WriteLine(
                                string.Format("{0}[{1}].[{2}] failed filter '{3}', filtering out prerequisite (not subscribing to) {4} features", 
                                    _parent.GetType().Name, _parent.Feature, SearchId, filter.Name, data.ID),
                                LogicalLicenseBase.DebugSwitch.DisplayName);
                        }
                        return false; // short-circuit check - not interested in more filters now.
                    }
                }

                return true;
            }

            /// <summary>
            /// Helper method to add uninstalled prerequisites.
            /// </summary>
            /// <param name="feature">a feature to add.</param>
            private void AddUninstalledFeatures(string feature)
            {
                bool subscribed = false;
                // All potential licenses for the feature are tried. Several activation variants
                // can be tracked at once.
                foreach (var key in LogicalLicenseBase.m_licenseHandler.GetPhysicalLicenseList(feature, GroupByEnum.PotentialPhysicalLicenseOrNot))
                {
                    if ((ParentSubscribedLicenses.ContainsKey(key)) && (ParentSubscribedLicenses[key]))
                    {
                        subscribed = true;
                    }
                    else // assumes that if it's in the list, it's valid by this point....
                    {
                        subscribed = SubscribeToLicense(key);
                    }
                    // This method is slightly different from the base class in that 
                    // if there are multiple activiation methods (eg RTU, held, disabled)
                    // then this will track more than one at a time.  
                    UpdateLocalSubscribedList(key);
                }

                // When no installed license could be subscribed, a placeholder key with version
                // "1.000" is tracked as unsubscribed. The prerequisite check then has something to
                // fail on until the feature is installed.
                if (!subscribed)
                {
                    lock (_parent.m_stateLock)
                    {
                        // pass this feature with an arbitrary version number for the key,
                        // to track "non-installed feature licenses"
                        var unsubscribedKey= new PhysicalLicenseKey(feature, "1.000");
                        if (LogicalLicenseBase.DebugSwitch.TraceVerbose)
                        {
                            Trace.WriteLine(
                                string.Format("{0}[{1}].[{2}] not installed, so tracking but not subscribing to {3}", 
                                    _parent.GetType().Name, _parent.Feature, SearchId, unsubscribedKey),
                                LogicalLicenseBase.DebugSwitch.DisplayName);
                        }
                        if (!ParentSubscribedLicenses.ContainsKey(unsubscribedKey))
                        {
                            UpdateSubscribedLists(unsubscribedKey, false);
                        }
                    }
                }
            }

            public override string ToString()
            {
                return base.ToString() + ", Prerequisite";
            }

            /// <summary>
            /// Return the sorted list of physical licenses subscribed to, if it exists
            /// </summary>
            protected override SortedList<PhysicalLicenseKey, bool> ParentSubscribedLicenses
            {
                get
                {
                    return _parent.m_prerequisiteLicenseKeys;
                }
            }

            /// <summary>
            /// Unsubscribe from a prerequisite license and track non-installed features 
            /// </summary>
            /// <param name="licKey">the key to unsubscribe</param>
            /// <param name="license">(optional) the license instance that corresponds to the key</param>
            protected override void UnsubscribeFromLicense(PhysicalLicenseKey licKey, IPhysicalLicense license)
            {
                if ((ParentSubscribedLicenses.ContainsKey(licKey) && ParentSubscribedLicenses[licKey]))
                {
                    if (license != null)
                    {
                        license.Changed -= _parent.OnChanged;
                    }
                    // Prerequisite keys are marked unsubscribed rather than removed. That way the
                    // prerequisite check still sees, and fails on, a feature that has been
                    // removed.
                    UpdateSubscribedLists(licKey, false);
                }
            }
        }

        protected class PrerequisitesState
        {
            /// <summary>
            /// Starts as satisfied, so a state with nothing evaluated reports true.
            /// </summary>
            private bool m_satisfied = true;
            public PrerequisitesState()
            {
            }

            public virtual void Evaluate(IPhysicalLicenseInfo prerequisiteLicense)
            {
                if (prerequisiteLicense == null)
                {
                    // can't find any prerequisite....anywhere...
                    m_satisfied = false;
                }

                // A null license leaves the state false, but the State read that follows is not
                // guarded against null.
                m_satisfied = (m_satisfied && (prerequisiteLicense.State == PhysicalLicenseState.Available));
            }

            public bool Satisfied
            {
                get
                {
                    return m_satisfied;
                }
                protected set
                {
                    m_satisfied = value;
                }
            }
        }
        #endregion // per instance state and settings
    }
}
