using Agilent.SA.InstInterfaces;
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.Utils;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Security.Policy;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Agilent.SA.PhysicalLicenses
    {
    /// <summary>
    /// Physical License Base class
    /// </summary>
    public abstract class PhysicalLicenseBase : MarshalByRefObject, IPhysicalLicense
        {
        /// <summary>
        /// Demanded public key
        /// </summary>
        internal const string DemandedPublicKey =
            "" +
            "002400000480000094000000060200000024000052534131000400000100010009CC3AB8C381230F" +
            "123E1F483D3AC8483AB6755F7DA0B0567F88450FF10CB8BC9F77A7755C624CE3A0D7298CE6ABE2B63E" +
            "0F2A05B6FBEAA719850978599F0C3D9854E51DDD8D91C954DB1EAE2C3A172F8598E4F7C91AC36B55619" +
            "A0DABDD3C2615E93E98306634960D5FE11D09E0C7658A82F6C7423988896C6990B4E1CBDAA8";

        private const string HASHED_PASSWORD_STRING = "D0DBF58B02CA8CF0022F7A98CD21A22B";
        private const string KEY_STRING_FOR_DES = @"CHANGEME";
        private DESCryptoServiceProvider _des;
        private ICryptoTransform _transform;
        private string _publicKeyToken;
        private IPhysicalLicenseProvider _provider;
        private object _providerLock = new object();
        protected ILicenseHandler _licenseHandler;
        protected string _expirationDate = string.Empty;

        #region Fields
        /// <summary>
        /// Feature field
        /// </summary>
        protected string _feature;

        /// <summary>
        /// Version field
        /// </summary>
        protected string _version;

        /// <summary>
        /// License Key
        /// </summary>
        protected PhysicalLicenseKey _key;

        /// <summary>
        /// Feature identifier details
        /// </summary>
        private IPhysLicFeatureTemplateData _identifier;

        /// <summary>
        /// Resolved Feature Data
        /// </summary>
        private IPhysLicFeatureResolvedData _featureData;

        /// <summary>
        /// Description Field
        /// </summary>
        protected string _description;

        /// <summary>
        /// Transportable field
        /// </summary>
        protected bool _transportable;

        /// <summary>
        /// Enables UI field
        /// </summary>
        protected EnablesUiType _enablesUI;

        /// <summary>
        /// Enhancement Level
        /// </summary>
        protected int _enhancementLevel;

        /// <summary>
        /// Current Status
        /// </summary>
        private PhysicalLicenseState _status = PhysicalLicenseState.Unknown;
        #endregion

        /// <summary>
        /// License "key string" that can be used for lookup and comparison purposes
        /// </summary>
        protected string _licenseKey;
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="licenseHandler">The handler that does an initial validation</param>
        /// <param name="feature">feature that is licensed</param>
        /// <param name="ver">version that is licensed</param>
        /// <param name="desc">license description</param>
        /// <param name="enablesUI">types of trace data enabled</param>
        /// <param name="enhancementLevel">level of enhancements enabled; -1 for all enhancements</param>
        public PhysicalLicenseBase(ILicenseHandler licenseHandler, string feature, string ver, string desc,
            EnablesUiType enablesUI, int enhancementLevel)
            {
            // DES takes exactly 8 key bytes and an 8-byte IV, so the key string must stay 8 ASCII
            // characters; any other length makes the Key setter throw. The encryptor is created
            // once and reused by every GetEncryptedData call.
            byte[] keyBytes = System.Text.Encoding.ASCII.GetBytes( KEY_STRING_FOR_DES );
            _des = new DESCryptoServiceProvider();
            _des.Key = keyBytes;
            _des.IV = keyBytes;
            _transform = _des.CreateEncryptor();
            _licenseHandler = licenseHandler;
            _feature = feature;
            _version = ver;
            // Key is built once from feature and version. Both are fixed after construction, so
            // Key, ToString and merge matching stay consistent.
            _key = new PhysicalLicenseKey( _feature, _version );
            _description = desc;
            _enablesUI = enablesUI;
            _enhancementLevel = enhancementLevel;
            _identifier = FeatureToFeatureData.Instance.FindFeature( _feature );
            }

        #endregion

        /// <summary>
        /// Check if the other license info object can be merged with this object
        /// </summary>
        /// <param name="other">PhysicalLicenseInfo object or any object that implements IPhysicalLicenseCreationInfo</param>
        /// <returns></returns>
        protected virtual bool IsValidForMerge( IPhysicalLicBaseInfo other )
            {
            // Merging requires the same feature and version strings, compared ordinally and
            // case-sensitively.
            if (other.Feature != Feature)
                {
                return false;
                }
            if (other.Version != Version)
                {
                return false;
                }
            PhysicalLicenseBase physLic = other as PhysicalLicenseBase;
            if (physLic != null)
                {
                // Two licenses with different public key tokens never merge. A null token matches
                // only another null token.
                if (physLic.PublicKeyToken != PublicKeyToken)
                    return false;
                }
            else if (!(other is IPhysicalLicenseCreationInfo))
                {
                // Anything that is neither a PhysicalLicenseBase nor an
                // IPhysicalLicenseCreationInfo is refused, even when feature and version match.
                return false;
                }
            return true;
            }

        /// <summary>
        /// Encrypts information that is used in licensing
        /// </summary>
        /// <remarks>
        /// Encrypts stored string with encryptor
        /// </remarks>
        /// <returns>Encrypted string</returns>
        public string GetEncryptedData()
            {
            string lkey = "NOTINITIALIZED,0";
            string ident = _feature + ":" + _version;
            byte[] bytes = Encoding.Unicode.GetBytes( ident + lkey + HASHED_PASSWORD_STRING );
            MemoryStream ms = new MemoryStream();
            CryptoStream encStream = new CryptoStream( ms, _transform, CryptoStreamMode.Write );
            encStream.Write( bytes, 0, bytes.Length );
            // Close flushes the final padded block into ms. ToArray must come after it, or the
            // last block is missing.
            encStream.Close();
            byte[] encryptedBytes = ms.ToArray();
            ms.Close();
            return Encoding.Unicode.GetString( encryptedBytes );
            }


        /// <summary>
        /// determines whether the passwd argument is the correct password for a licensing operation
        /// </summary>
        /// <param name="passwd">password attempt</param>
        /// <returns>true, if the password is correct</returns>
        public bool IsPasswordValid( string passwd )
            {
            string hashString = string.Empty;
            using (var md5 = MD5.Create())
                {
                // The UTF-8 bytes of passwd are hashed; a null passwd makes GetBytes throw.
                byte[] hashBytes = md5.ComputeHash( Encoding.UTF8.GetBytes( passwd ) );

                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                    {
                    // X2 gives two uppercase hex digits per byte, 32 in all, the same form as
                    // HASHED_PASSWORD_STRING. Equals is ordinal and case-sensitive, so that
                    // constant must stay uppercase.
                    builder.Append( hashBytes[ i ].ToString( "X2" ) );
                    }

                hashString = builder.ToString();
                }
            return HASHED_PASSWORD_STRING.Equals( hashString );
            }

        #region Event Handling

        /// <summary>
        /// Change notification event
        /// </summary>
        public event PhysicalLicenseChangeEventDelegate Changed;

        /// <summary>
        /// Notify registered clients of change
        /// </summary>
        /// <remarks>Clients that have a problem with their callback are removed</remarks>
        /// <param name="eventType">Type of notification being fired</param>
        public virtual void Notify( PhysicalLicenseEventType eventType )
            {
            if ((Changed != null))
                {
                // One info snapshot is shared by all subscribers. It reads _status directly, so
                // notifying never triggers Validate.
                IPhysicalLicenseInfo pLicInfo = new PhysicalLicenseInfo( LicenseKey, _feature, _identifier.ID, _version,
                    _status, _expirationDate, _description,
                    _transportable, _enablesUI, _enhancementLevel );

                PhysicalLicenseChangedEventArgs arg =
                    new PhysicalLicenseChangedEventArgs( pLicInfo, eventType );

                PhysicalLicenseChangeEventDelegate cb = null;
                // GetInvocationList returns a copy, so removing a failing subscriber inside the
                // loop does not disturb the iteration. A subscriber that throws is traced and
                // unsubscribed, and the remaining ones are still called.
                foreach (var d in Changed.GetInvocationList())
                    {
                    try
                        {
                        cb = d as PhysicalLicenseChangeEventDelegate;
                        cb( Key, arg );
                        }
                    catch (Exception exc)
                        {
                        Trace.WriteLine( exc.Message );
                        Changed -= cb;
                        }
                    }
                }
            }

        /// <summary>
        /// same as Notify, measures and returns how much time it took to notify
        /// </summary>
        /// <param name="eventType"></param>
        /// <returns></returns>
        public TimeSpan TimedNotify( PhysicalLicenseEventType eventType )
            {
            Stopwatch watch = new Stopwatch();
            watch.Start();
            // The measured time covers every subscriber, including ones that throw and are
            // removed.
            Notify( eventType );
            watch.Stop();
            return watch.Elapsed;
            }
        #endregion

        /// <summary>
        /// Determines if the license information is acceptable
        /// </summary>
        /// <returns>true if the license is enabled and in use</returns>
        public virtual bool IsValid()
            {
            // Only EnabledInUse is valid; an Available license still needs TryCheckout. Reading
            // State may run Validate first.
            if (State == PhysicalLicenseState.EnabledInUse)
                {
                return true;
                }
            return false;
            }

        /// <summary>
        /// Validate the licensing information
        /// </summary>
        public virtual void Validate()
            {
            if (_licenseHandler != null)
                {
                // A positive answer leaves _status untouched. If it was Unknown, every State read
                // calls Validate again until something else sets a state.
                bool isValid = _licenseHandler.IsLicenseInstalled( this );
                if (!isValid)
                    {
                    _status = PhysicalLicenseState.NotLicensed;
                    return;
                    }
                }
            else
                {
                // Without a handler the license is always NotLicensed.
                _status = PhysicalLicenseState.NotLicensed;
                }
            }

        /// <summary>
        /// Merge with another PhysicalLicenseBase object or a PhysicalLicenseInfo object into this PhysicalLicense.
        /// </summary>
        /// <remarks>
        /// <para>This is necessary because licenses information becomes available on a piecemeal basis</para>
        /// <para>One provider might return generic information relating to enhancement levels,
        /// while another might return exact information such as serial numbers</para>
        /// <para>Derived providers can override this method to do some more merging if necessary</para>
        /// </remarks>
        /// <param name="other">other version of object</param>
        /// <returns>true if this object was updated</returns>
        public virtual bool MergeDefinition( IPhysicalLicenseInfo other )
            {
            bool somethingChanged = false;
            if (!IsValidForMerge( other )) 
                {
                return false;
                }
            StringBuilder mergeMsg = new StringBuilder();
            // A merge only widens a license. The enhancement level only rises, e.g. 2 merged with
            // 5 gives 5, and 5 merged with 2 stays 5.
            if (other.EnhancementLevel > EnhancementLevel)
                {
                mergeMsg.Append( string.Format( "EnhancementLevel from {0} to {1}", EnhancementLevel, other.EnhancementLevel ) );
                somethingChanged = true;
                _enhancementLevel = other.EnhancementLevel;
                }
            // Only another PhysicalLicenseBase can contribute UI flags, provider and checkout
            // context. Any other info object can change the level only.
            PhysicalLicenseBase physLicBase = other as PhysicalLicenseBase;
            if (physLicBase != null)
                {
                //accumulate enables UIs
                if ((_enablesUI | physLicBase.EnablesUI) != _enablesUI)
                    {
                    if (mergeMsg.Length > 0)
                        {
                        mergeMsg.Append( ", " );
                        }
                    mergeMsg.Append( string.Format( "EnablesUI from '{0}' to", _enablesUI ) );
                    somethingChanged = true;
                    // Flags are ORed in and never cleared, so the result holds the flags of both
                    // licenses.
                    _enablesUI |= physLicBase.EnablesUI;
                    mergeMsg.Append( string.Format( "'{0}'", _enablesUI ) );
                    }

                var newProvider = physLicBase.Provider;
                var currentProvider = Provider;
                // A merge never replaces an existing provider. Assigning Provider runs its setter,
                // which recomputes the state and may check the license in or out.
                if ((newProvider != null) && (currentProvider == null))
                    {
                    if (mergeMsg.Length > 0)
                        {
                        mergeMsg.Append( ", " );
                        }
                    mergeMsg.Append( string.Format( "Provider set to {0}", newProvider.Name ) );
                    somethingChanged = true;
                    Provider = newProvider;
                    }
                PhysLicCheckoutContextState physCtx = physLicBase.CheckoutContext;
                PhysLicCheckoutContextState currentCtx = CheckoutContext;
                // The checkout context is only raised, following the enum's CompareTo order.
                if (currentCtx.CompareTo( physCtx ) < 0)
                    {
                    if (mergeMsg.Length > 0)
                        {
                        mergeMsg.Append( ", " );
                        }
                    mergeMsg.Append( string.Format( "CheckoutContext from {0} to {1}", currentCtx, physCtx ) );
                    somethingChanged = true;
                    CheckoutContext = physCtx;
                    }
                }
            if (somethingChanged && PhysicalLicenseFactoryBase.DebugSwitch.TraceVerbose)
                {
                Trace.WriteLine( string.Format( "[{0}] MergeDefinition() updated {1}", Feature, mergeMsg.ToString() ), GetType().Name );
                }
            return somethingChanged;
            }

        /// <summary>
        /// Performs a merge for a <see cref="IPhysicalLicenseCreationInfo"/> object, but sets lower priority for provider and state
        /// </summary>
        /// <param name="other">object to be merged</param>
        /// <returns>true, if some data of this instance has values changed</returns>
        public bool MergeDefinition( IPhysicalLicenseCreationInfo other )
            {
            bool somethingChanged = false;
            if (!IsValidForMerge( other ))
                {
                return false;
                }
           
            StringBuilder mergeMsg = new StringBuilder();
            // The level in the creation info is resolved against this license's version date
            // before comparing.
            var otherEnhLevel = other.EnhancementLevel.GetLevel( Key.VersionAsDate );

            if (otherEnhLevel > EnhancementLevel)
                {
                mergeMsg.Append( string.Format( "EnhancementLevel from {0} to {1}", EnhancementLevel, other.EnhancementLevel ) );
                somethingChanged = true;
                _enhancementLevel = otherEnhLevel;
                }
            // UI flags accumulate the same way as in the other overload.
            if ((_enablesUI | other.EnablesUI) != _enablesUI)
                {
                if (mergeMsg.Length > 0)
                    {
                    mergeMsg.Append( ", " );
                    }
                mergeMsg.Append( string.Format( "EnablesUI from '{0}' to", _enablesUI ) );
                somethingChanged = true;
                _enablesUI |= other.EnablesUI;
                mergeMsg.Append( string.Format( "'{0}'", _enablesUI ) );
                }

            //The provider is never updated
            //The state is never updated
            //The checkoutContext is never updated

            if (somethingChanged && PhysicalLicenseFactoryBase.DebugSwitch.TraceVerbose)
                {
                Trace.WriteLine( string.Format( "[{0}] MergeDefinition() updated {1}", Feature, mergeMsg.ToString() ), GetType().Name );
                }
            return somethingChanged;
            }

        /// <summary>
        /// Returns feature and version
        /// </summary>
        /// <returns>"feature:version"</returns>
        public override string ToString()
            {
            return string.Format( "{0}:{1}", _feature, _version );
            }

        #region Public Properties

        /// <summary>
        /// Feature
        /// </summary>
        public string Feature
            {
            get { return _feature; }
            }

        /// <summary>
        /// Version
        /// </summary>
        public string Version
            {
            get { return _version; }
            }

        /// <summary>
        /// <see cref="PhysicalLicenseKey"/> for feature and version desired
        /// </summary>
        public PhysicalLicenseKey Key
            {
            get { return _key; }
            }

        /// <summary>
        /// Feature data from template
        /// </summary>
        public IPhysLicFeatureTemplateData TemplateData
            {
            get { return _identifier; }
            }

        /// <summary>
        /// Feature data resolved
        /// </summary>
        public IPhysLicFeatureResolvedData FeatureData
            {
            get
                {
                // Resolved on first access and cached for the lifetime of the object.
                if (_featureData == null)
                    {
                    _featureData = TemplateData.ResolveFields( Feature );
                    }
                return _featureData;
                }
            }

        /// <summary>
        /// Status
        /// </summary>
        /// <remarks>
        /// There are many States. It is expected that you can check IsValid property to see if you have rights to the feature
        /// </remarks>
        public PhysicalLicenseState State
            {
            get
                {
                // Unknown acts as "not yet validated", so the first read validates lazily.
                if (_status == PhysicalLicenseState.Unknown)
                    {
                    Validate();
                    }
                return _status;
                }
            set
                {
                // Assigning the current value does nothing and is not traced.
                if (_status == value)
                    return;
                if (PhysicalLicenseFactoryBase.DebugSwitch.TraceVerbose)
                    {
                    Trace.WriteLine( string.Format( "[{0}] State from {1} to {2}", Key.ToString(), _status, value ), GetType().Name );
                    }
                _status = value;
                }
            }

        /// <inheritdoc cref="IPhysicalLicenseInfo.IsActiveState"/>
        public bool IsActiveState
            {
            get { return PhysicalLicenseInfo.IsAnActiveState( _status ); }
            }

        /// <summary>
        /// <see cref="PhysLicCheckoutState"/> of the handler from the provider
        /// </summary>
        public PhysLicCheckoutState CheckoutState
            {
            get
                {
                var provider = Provider;
                // With no provider the license reports IsInTransaction, so IsCheckedOut is false
                // and TryCheckin refuses.
                return provider == null ? PhysLicCheckoutState.IsInTransaction : provider.GetCheckoutState( _key );
                }
            }

        /// <summary>
        /// For tracking the context of the checkout action
        /// </summary>
        public PhysLicCheckoutContextState CheckoutContext { get; private set; }

        /// <summary>
        /// Simplified property to check if design is initialized
        /// </summary>
        public bool IsCheckedOut
            {
            get
                {
                var cs = CheckoutState;
                // Only OutForInstrument counts. UnAssigned is not reported as checked out,
                // although the Provider setter treats it as in use.
                return cs == PhysLicCheckoutState.OutForInstrument ? true : false;
                }
            }

        /// <summary>
        /// Attempt to check this instance out through its current provider
        /// </summary>
        /// <param name="context">Where is this call made</param>
        /// <returns>if provider did not need checkout or if return from TryCheckout on the provider</returns>
        public bool TryCheckout( PhysLicCheckoutContext context )
            {
            // The provider is read once, so every step below talks to the same instance even if
            // Provider is reassigned meanwhile.
            var provider = Provider;
            //consider if already in the state
            if (State == PhysicalLicenseState.EnabledInUse)
                {
                // Already in use counts as success without asking the provider. Reading State here
                // may first run Validate.
                return true;
                }
            // Any state other than Available fails without touching the provider, e.g.
            // NotLicensed, or Unknown when Validate left it so.
            if (State != PhysicalLicenseState.Available)
                {
                return false;
                }
           
            if (provider == null) return false;
            if (!provider.AllowsCheckout) return false;
            // The provider must report the license as idle. OutForInstrument or UnAssigned both
            // return false here.
            if (provider.GetCheckoutState( _key ) != PhysLicCheckoutState.IsInTransaction) return false;

            var tmr = DiagRuntimeIntervalTimer.CreateDiagTimerIf( PhysicalLicenseFactoryBase.DebugSwitch.TraceInfo, "[" + Key + "] TryCheckout(" + context + ")",
                Agilent.SA.InstInterfaces.DiagRuntimeCategory.Ambiguous, TraceLevel.Info );

            bool result = false;

            // A throwing provider counts as a failed checkout rather than an error for the caller.
            try
                {
                result = provider.TryCheckout( _key );
                }
            catch (Exception)
                {
                result = false;
                }
                string extraInfo = string.Empty;
                if (result)
                    {
                    //notify after checking out
                    State = PhysicalLicenseState.EnabledInUse;
                    // State is set before Notify, so subscribers already see EnabledInUse. This
                    // GetContext overload maps the start context to the state that gets recorded.
                    var pCtx = GetContext( context );

                    // The recorded context only rises in CompareTo order. A later checkout from a
                    // lower context leaves it as it was.
                    if (pCtx.CompareTo( CheckoutContext ) > 0)
                        {
                        CheckoutContext = pCtx;
                        }
                    // Notify runs synchronously on this thread. Its duration is reported only
                    // above 1 ms and is truncated, e.g. 2.8 ms shows as "2 ms".
                    TimeSpan notifyDuration = TimedNotify( PhysicalLicenseEventType.Validated );
                    if (notifyDuration.TotalMilliseconds > 1)
                        {
                        extraInfo = string.Format( " (Notify={0} ms)", (int)notifyDuration.TotalMilliseconds );
                        }
                }

            // The timer is null when info tracing is off.
            if (tmr != null)
                {
                tmr.Stop( string.Format("result={0}{1}",result, extraInfo));
                }
            return result;
            }

        /// <summary>
        /// Attempt to check this instance in through its current provider
        /// </summary>
        /// <param name="context">context in which the checkin is made</param>
        /// <returns>if provider does not need checkout or if return from TryCheckout on the provider</returns>
        public bool TryCheckin( PhysLicCheckinContext context )
            {
            var provider = Provider;
            if (provider == null) return false;
            if (!provider.AllowsCheckout) return false;
            // Only a license the provider reports as OutForInstrument can be checked in.
            if (provider.GetCheckoutState( _key ) != PhysLicCheckoutState.OutForInstrument) return false;

            var tmr = DiagRuntimeIntervalTimer.CreateDiagTimerIf( PhysicalLicenseFactoryBase.DebugSwitch.TraceInfo, "[" + Key + "] TryCheckout(" + context + ")",
                Agilent.SA.InstInterfaces.DiagRuntimeCategory.Ambiguous, TraceLevel.Info );

            bool recordPossible = false;
            // A check-in is accepted only when its end context matches the context the checkout
            // recorded; Forced always passes. E.g. a license checked out at MeasureStart is not
            // returned at AcquisitionEnd, and the provider is not called at all.
            switch (context)
                {
                case PhysLicCheckinContext.ImmediateOperationEnd:
                    recordPossible = CheckoutContext == PhysLicCheckoutContextState.Immediate;
                    break;
                case PhysLicCheckinContext.AcquisitionEnd:
                    recordPossible = CheckoutContext == PhysLicCheckoutContextState.Acquisition;
                    break;
                case PhysLicCheckinContext.MeasureEnd:
                    recordPossible = CheckoutContext == PhysLicCheckoutContextState.Measurement;
                    break;
                case PhysLicCheckinContext.Forced:
                    recordPossible = true;
                    break;
                default:
                    // An unknown context asserts and is refused.
                    AssertUtil.DebugAssert( string.Format( "{0}.TryCheckin()", GetType().Name ), false,
                        string.Format( "Unknown context '{0}', please update code!", context ), "", null );
                    recordPossible = false;
                    break;
                }
            if (!recordPossible)
                {
                if (tmr != null)
                    {
                    tmr.Stop( string.Format( "context {0} does not match checkout state {1} => result=false", context, CheckoutState ) );
                    }
                return false;
                }

            bool result = false;
            try
                {
                result = provider.TryCheckin( _key );
                }
            catch (Exception)
                {
                result = false;
                }
            if (result)
                {
                //notify after checking in
                State = PhysicalLicenseState.Available;
                // The context returns to None so the next checkout can record any context.
                CheckoutContext = PhysLicCheckoutContextState.None;
                // Notification runs on a background task, so subscribers run after TryCheckin has
                // returned and see the fields as they are at that moment. A Forced check-in sends
                // no Returned notification at all.
                if (context != PhysLicCheckinContext.Forced)
                    {
                    Task.Factory.StartNew( () => Notify( PhysicalLicenseEventType.Returned ) );
                    }
                }

            if (tmr != null)
                {
                tmr.Stop( string.Format( "result={0}", result ) );
                }
            return result;
            }

        /// <summary>
        /// Gets or sets the licensing provider currently associated with the physical license
        /// </summary>
        public IPhysicalLicenseProvider Provider
            {
            get
                {
                // Reads under the same lock as the swap in the setter.
                lock (_providerLock)
                    {
                    return _provider;
                    }
                }
            set
                {
                // These snapshots are taken before the swap, so they describe the outgoing
                // provider. oldState reads _status directly, so setting a provider never triggers
                // Validate. With no old provider, oldCheckoutState is IsInTransaction.
                var oldState = _status;
                var oldCiCo = CheckoutContext;
                var oldCheckoutState = CheckoutState;
                IPhysicalLicenseProvider oldProvider = null;
                // Only the field swap is locked. Calls into the old and new provider run outside
                // the lock, so readers of Provider are not held up by them.
                bool providerChanged = false;
                //the critical section put into a small scope
                lock (_providerLock)
                    {
                    //same as before
                    if ((_provider == null) && (value == null))
                        {
                        providerChanged = false;
                        }
                    //same as before
                    else if ((_provider != null) && (value != null) && (value == _provider))
                        {
                        // Assigning the instance that is already set leaves providerChanged false.
                        // The old provider is then not checked in, but the status below is still
                        // recomputed from it.
                        providerChanged = false;
                        }
                    else
                        {
                        oldProvider = _provider;
                        _provider = value;
                        providerChanged = true;
                        }
                    }

                //perform any other tasks with the provider, if necessary
                if (providerChanged && oldProvider != null && oldState == PhysicalLicenseState.EnabledInUse && oldCheckoutState == PhysLicCheckoutState.OutForInstrument)
                    {
                    // The old provider gives the license back only if it had it out for the
                    // instrument. A failing check-in is ignored, and the context is cleared either
                    // way.
                    try
                        {
                        oldProvider.TryCheckin( _key );
                        }
                    catch { }
                    CheckoutContext = PhysLicCheckoutContextState.None;
                    }

                if (value != null)
                    {
                    if (value.IsActiveLicense( _key ))
                        {
                        switch (value.GetCheckoutState( _key ))
                            {
                            case PhysLicCheckoutState.OutForInstrument:
                                // These writes go to _status directly, bypassing the State setter
                                // and its trace. The summary trace at the end reports the change
                                // instead.
                                _status = PhysicalLicenseState.EnabledInUse;
                                break;
                            case PhysLicCheckoutState.IsInTransaction:
                                // The license was out with the previous provider, so it is checked
                                // out again on the new one. On success the earlier context is
                                // kept, e.g. Measurement stays Measurement. On failure it drops to
                                // Available with context None.
                                if (oldCheckoutState == PhysLicCheckoutState.OutForInstrument)
                                    {
                                    bool checkoutResult;
                                    try
                                        {
                                        checkoutResult = value.TryCheckout( _key );
                                        }
                                    catch (Exception)
                                        {
                                        checkoutResult = false;
                                        }
                                    _status = ( checkoutResult) ? PhysicalLicenseState.EnabledInUse : PhysicalLicenseState.Available;
                                    CheckoutContext = checkoutResult ? oldCiCo : PhysLicCheckoutContextState.None;
                                    }
                                else if (_status != PhysicalLicenseState.Available)
                                    {
                                    _status = PhysicalLicenseState.Available;
                                    }
                                break;
                            // UnAssigned is treated as in use, with no checkout needed.
                            case PhysLicCheckoutState.UnAssigned:
                                if (_status != PhysicalLicenseState.EnabledInUse)
                                    {
                                    _status = PhysicalLicenseState.EnabledInUse;
                                    }
                                break;
                            }
                        }
                    //if the new provider does not know about this license, the state is unknown
                    else  
                        {
                        // Unknown makes the next State read call Validate.
                        _status = PhysicalLicenseState.Unknown;
                        }
                    }
                else
                    {
                    //if we do not provide a provider
                    //an active state becomes unknown
                    if (IsActiveState)
                        {
                        // Only active states are reset; an inactive state is kept when the
                        // provider is removed.
                        _status = PhysicalLicenseState.Unknown;
                        }
                    //otherwise don't change anything
                    }
                if (PhysicalLicenseFactoryBase.DebugSwitch.TraceVerbose)
                    {
                    StringBuilder statusChange = new StringBuilder();

                    string oldProviderDesc = (oldProvider == null) ? "<null>" : oldProvider.Name;
                    string newProviderDesc = (value == null) ? "<null>" : value.Name;
                    statusChange.Append( string.Format( "[{0}] Setting Provider from {1} to {2}", Key.ToString(), oldProviderDesc, newProviderDesc ) );

                    if (oldState != _status)
                        {
                        statusChange.Append( string.Format( ", State from {0} to {1}", oldState, _status ) );
                        }
                    else
                        {
                        statusChange.Append( string.Format( ", State still {0}", _status ) );
                        }
                    PhysLicCheckoutState newCheckoutState = (value == null) ? PhysLicCheckoutState.UnAssigned : value.GetCheckoutState( _key );
                    if (oldCheckoutState != newCheckoutState)
                        {
                        statusChange.Append( string.Format( ", C/O from {0} to {1}", oldCheckoutState, newCheckoutState ) );
                        }
                    else
                        {
                        statusChange.Append( string.Format( ", C/O still {0}", newCheckoutState ) );
                        }
                    if (oldCiCo != CheckoutContext)
                        {
                        statusChange.Append( string.Format( ", Context from {0} to {1}", oldCiCo, CheckoutContext ) );
                        }
                    else
                        {
                        statusChange.Append( string.Format( ", Context still {0}", CheckoutContext ) );
                        }
                    Trace.WriteLine( statusChange.ToString(), GetType().Name );
                    }
                }
            }
        /// <summary>
        /// Name of the current License manager
        /// </summary>
        public string ProviderName
            {
            get
                {
                if (Provider != null)
                    {
                    return Provider.Name;
                    }
                return "Unknown";
                }
            }

        /// <summary>
        /// ExpirationDate
        /// </summary>
        public string ExpirationDate
            {
            get
                { return _expirationDate; }
            set
                { _expirationDate = value; }
            }

        /// <summary>
        /// Gets or sets the license key for the feature specified at construction
        /// </summary>
        public string LicenseKey
            {
            get
                { return _licenseKey; }
            set
                { _licenseKey = value; }
            }

        /// <summary>
        /// Description of the current license
        /// </summary>
        public string Description
            {
            get
                {
                return _description;
                }
            }

        /// <summary>
        /// Gets or sets a value indicating whether the license
        /// represents something that can be transported between supports
        /// </summary>
        public bool Transportable
            {
            get { return _transportable; }
            set { _transportable = value; }
            }

        /// <summary>
        /// public token used for signing
        /// </summary>
        [XmlIgnore]
        public string PublicKeyToken
            {
            get { return _publicKeyToken; }
            // The demand names DemandedPublicKey, which therefore has to stay a compile-time
            // constant. Only the setter carries the demand; reading is unrestricted. XmlIgnore
            // keeps the token out of XML serialization.
            [StrongNameIdentityPermission( SecurityAction.Demand, PublicKey = DemandedPublicKey )]
            set { _publicKeyToken = value; }
            }

        /// <inheritdoc cref="IPhysicalLicense.IsLicenseBundle"/>
        public virtual bool IsLicenseBundle
            {
            get { return false; }
            }

        /// <inheritdoc cref="IPhysicalLicense.IsModelBasedBundle"/>
        public virtual bool IsModelBasedBundle
            {
            get { return false; }
            }

        /// <inheritdoc cref="IPhysicalLicense.BundledLicenses"/>
        public virtual PhysicalLicenseBundleEntryInfo[] BundledLicenses
            {
            get { return null; }
            }

        /// <inheritdoc cref="IPhysicalLicense.BundledHwLicenses"/>
        public virtual PhysicalLicenseBundleEntryInfo[] BundledHwLicenses
            {
            get { return null; }
            }

        /// <summary>
        /// <see cref="IPhysicalLicenseInfo.EnablesHwAccess"/>
        /// </summary>
        public HwAccessAllowedType EnablesHwAccess
            {
            get
            {
            return FeatureData.HwAccessAllowed;
            }
            }

        /// <summary>
        /// HW types that this instance enables
        /// </summary>
        public EnablesUiType EnablesUI
            {
            get
                {
                return _enablesUI;
                }
            // Don't need a set because it is set thru the base constructor
            }

        /// <summary>
        /// Enhancement Level
        /// </summary>
        public int EnhancementLevel
            {
            get
                {
                return _enhancementLevel;
                }
            }

        /// <summary>
        /// String indicating the status of this license
        /// </summary>
        public virtual string StateSummary
            {
            get
                {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat( "{0}:{1} - '{2}'", _feature, _version, _description );
                sb.AppendFormat( ", Group={0}", _identifier == null ? "<null>" : _identifier.LicenseGroupId );
                sb.AppendFormat( ", State={0}", _status );
                var context = CheckoutContext;
                if (context != PhysLicCheckoutContextState.None)
                    {
                    sb.AppendFormat( ", C/O={0}", context );
                    }
                var newProvider = Provider;
                if ((newProvider != null))
                    {
                    sb.AppendFormat( ", Provider={0}", newProvider.Name );
                    }
                if (IsLicenseBundle)
                    {
                    sb.Append( ", Bundle" );
                    }
                if (!string.IsNullOrEmpty( _expirationDate ))
                    {
                    sb.AppendFormat( ", exp={0}", _expirationDate );
                    }
                if (_enablesUI != EnablesUiType.None)
                    {
                    sb.AppendFormat( ", UI={0}", _enablesUI );
                    }
                if (_enhancementLevel > 0)
                    {
                    sb.Append(", Minor Enh=");
                    // Int32.MaxValue is printed as "Max", and levels of zero or below are left
                    // out.
                    if (_enhancementLevel == Int32.MaxValue)
                        {
                        sb.Append("Max");
                        }
                    else
                        {
                        sb.Append(_enhancementLevel);
                        }
                    }
                var hwAcc = FeatureData.HwAccessAllowed;
                if (hwAcc != HwAccessAllowedType.None)
                    {
                    sb.AppendFormat( ", HW={0}", hwAcc.EnumToOrString() );
                    }
                if (_transportable)
                    {
                    sb.Append( ", Transportable" );
                    }
                return sb.ToString();
                }
            }
        #endregion

        /// <summary>
        /// Compares itself to an <see cref="IPhysicalLicenseId"/> instance according to the rules of <see cref="IComparable.CompareTo"/>
        /// </summary>
        /// <param name="other">object to be compared with</param>
        /// <returns>result of comparison</returns>
        public int CompareTo( IPhysicalLicenseId other )
            {
            // Ordering is by Key only, so licenses with the same feature and version compare equal
            // whatever their state or provider. other must not be null.
            return Key.CompareTo( other.Key );
            }

        #region Utility Functions

        /// <summary>
        /// assembly authentication method
        /// </summary>
        /// <param name="assembly">The assembly to authenticate</param>
        /// <returns>bool</returns>
        internal static bool IsAuthorizedAssembly( Assembly assembly )
            {
            try
                {
                // The key bytes are rendered as uppercase hex with no separators.
                // DemandedPublicKey must stay in exactly that form for the string comparison to
                // match.
                var key = assembly.GetName().GetPublicKey();
                var sb = new StringBuilder();
                foreach (var t in key)
                    {
                    sb.Append( t.ToString( "X2" ) );
                    }

                if (sb.ToString() == DemandedPublicKey)
                    return true;

                Trace.WriteLine( string.Format( "{0} failed to authenticate assembly; {1} does not have the required public key",
                    typeof( PhysicalLicenseBase ).Name,
                    assembly.FullName ) );
                }
                catch (Exception exc)
                {
                    // A null assembly ends up here through the exception from GetName and is
                    // reported as not authorized.
                    string name = (assembly == null) ? "Cannot authenticate a null assembly" : string.Format("{0} does not have the required public key", assembly.FullName);
                    Trace.WriteLine(string.Format("{0} failed to authenticate assembly; {1}; {2} - {3}",
                        typeof(PhysicalLicenseBase).Name,
                        name,
                        exc.GetType().Name,
                        exc.Message));
                    return false;
                }
            return false;
            }

        /// <summary>
        /// Maps a recorded state back to the start context that produces it. None maps to
        /// ImmediateOperationStart, so a round trip through both overloads turns None into
        /// Immediate. Unknown values assert and fall back to immediate.
        /// </summary>
        internal static PhysLicCheckoutContext GetContext( PhysLicCheckoutContextState context )
            {
            switch (context)
                {
                case PhysLicCheckoutContextState.Immediate:
                    return PhysLicCheckoutContext.ImmediateOperationStart;
                case PhysLicCheckoutContextState.Measurement:
                    return PhysLicCheckoutContext.MeasureStart;
                case PhysLicCheckoutContextState.Acquisition:
                    return PhysLicCheckoutContext.AcquisitionStart;
                case PhysLicCheckoutContextState.None:
                    return PhysLicCheckoutContext.ImmediateOperationStart;
                default:
                    AssertUtil.DebugAssert( typeof( PhysicalLicenseBase ).Name + ".GetContext()", false,
                        String.Format( "Unknown {0}.{1}. Please update code!", context.GetType().Name, context ), "", null );
                    return PhysLicCheckoutContext.ImmediateOperationStart;
                }
            }
        /// <summary>
        /// Maps a start context to the state that TryCheckout records. Unknown values assert and
        /// fall back to Immediate.
        /// </summary>
        internal static PhysLicCheckoutContextState GetContext( PhysLicCheckoutContext context )
            {
            switch (context)
                {
                case PhysLicCheckoutContext.ImmediateOperationStart:
                    return PhysLicCheckoutContextState.Immediate;
                case PhysLicCheckoutContext.MeasureStart:
                    return PhysLicCheckoutContextState.Measurement;
                case PhysLicCheckoutContext.AcquisitionStart:
                    return PhysLicCheckoutContextState.Acquisition;
                default:
                    AssertUtil.DebugAssert( typeof( PhysicalLicenseBase ).Name + ".GetContext()", false,
                        String.Format( "Unknown {0}.{1}. Please update code!", context.GetType().Name, context ), "", null );
                    return PhysLicCheckoutContextState.Immediate;
                }
            }
        #endregion
        }
    }
