/*
 * Tracks which external digitizer control features are licensed, as a flags value. The constructor
 * stores a delegate that supplies prerequisite features, and ResetValue seeds Value from it.
 * Without a delegate, ResetValue falls back to the None default. DetermineLicenseKeyValue maps one
 * physical key to features: a key whose option is "EDC" yields OscilloscopeDigitizer, and any
 * other key yields None. The flag helpers clear and combine with bitwise operators and delegate
 * the set test to ExternalDigitizerControl.IsSet.
 */
using System;
using Agilent.SA.Utils;
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.LicenseHandlerInterfaces;

namespace Agilent.SA.LogicalLicenses
{
    public class EdcProperty : LogicalLicenseFlagsProperty<ExternalDigitizerControlLicensedFeatures>
    {
        /// <summary>
        /// Supplies the features that ResetValue starts from instead of DefaultValue.
        /// </summary>
        Func<ExternalDigitizerControlLicensedFeatures> GetPrerequisiteLicenses;
        public EdcProperty( string logLicName, Func<ExternalDigitizerControlLicensedFeatures> getPrerequisiteLicenses )
            : base( logLicName, ExternalDigitizerControlLicensedFeatures.None )
        {
            GetPrerequisiteLicenses = getPrerequisiteLicenses;
            AssertUtil.DebugAssert( GetType().Name + " constructor", this.GetPrerequisiteLicenses != null, "The getPrerequisiteLicenses argument must not be null!" ) ;
        }
        #region Flags methods
        public override ExternalDigitizerControlLicensedFeatures ClearFlag( ExternalDigitizerControlLicensedFeatures value, ExternalDigitizerControlLicensedFeatures mask )
        {
            // Keeps only the bits of value outside mask, so clearing an unset flag returns value
            // unchanged.
            return value & ~mask;
        }

        public override ExternalDigitizerControlLicensedFeatures CombineValues( ExternalDigitizerControlLicensedFeatures value1, ExternalDigitizerControlLicensedFeatures value2 )
        {
            // Union of both sets; combining a flag with itself changes nothing.
            return value1 | value2;
        }

        public override bool IsSet( ExternalDigitizerControlLicensedFeatures value, ExternalDigitizerControlLicensedFeatures mask )
        {
            return ExternalDigitizerControl.IsSet( value, mask );
        }
        #endregion

        #region Value Access Methods
        protected override void ResetValue()
        {
            if ( GetPrerequisiteLicenses != null )
            {
                // Whenever a delegate was supplied, its result replaces DefaultValue on every
                // reset.
                Value = GetPrerequisiteLicenses();
            }
            else
            {
                Value = CopyValue( DefaultValue );
            }
        }

        protected override ExternalDigitizerControlLicensedFeatures DetermineLicenseKeyValue( PhysicalLicenseKey licenseKey )
        {
            ExternalDigitizerControlLicensedFeatures val = ExternalDigitizerControlLicensedFeatures.None;
            IPhysicalLicenseInfo pli = LicenseHandler.GetPhysicalLicenseInfo( licenseKey );
            // Only the "EDC" option grants OscilloscopeDigitizer; keys with any other option
            // contribute None.
            if ( pli.FeatureData.Option.Equals( "EDC" )
                 && !IsSet( val, ExternalDigitizerControlLicensedFeatures.OscilloscopeDigitizer ) )
            {
                val = CombineValues( val, ExternalDigitizerControlLicensedFeatures.OscilloscopeDigitizer );
            }
            return val;
        }
    }
    #endregion
}
