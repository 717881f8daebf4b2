/*
 * Maps enhanced phase noise license keys to EnhancedPhaseNoiseType flags. EnhancedPhaseNoise
 * registers itself under the enhanced phase noise license group and creates an
 * EnhancedPhaseNoiseProperty together with a generic evaluator over that same instance. The
 * property turns each physical key's option code into at most one flag, and its bitwise helpers
 * let flags from several keys be merged, tested and cleared.
 */
using System;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.Instrument;
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;

namespace Agilent.SA.LogicalLicenses
{
    public class EnhancedPhaseNoiseProperty : LogicalLicenseFlagsProperty<EnhancedPhaseNoiseType>
    {
        public EnhancedPhaseNoiseProperty(string logLicName)
            : base(logLicName, default(EnhancedPhaseNoiseType))
        {
        }

        /// <summary>
        /// Removes every bit of mask from value; for example, Option0|Option1 with mask Option1
        /// leaves Option0.
        /// </summary>
        public override EnhancedPhaseNoiseType ClearFlag(EnhancedPhaseNoiseType value, EnhancedPhaseNoiseType mask)
        {
            return value & ~(mask);
        }

        public override EnhancedPhaseNoiseType CombineValues(EnhancedPhaseNoiseType value1, EnhancedPhaseNoiseType value2)
        {
            // A bitwise OR, so flags granted by different keys accumulate and a flag already
            // present is unaffected.
            return value1 | value2;
        }

        /// <summary>
        /// True only when all bits of mask are present in value, so a mask of several flags needs
        /// every one of them.
        /// </summary>
        public override bool IsSet(EnhancedPhaseNoiseType value, EnhancedPhaseNoiseType mask)
        {
            return ((value & mask) == mask);
        }

        /// <summary>
        /// Compares the key's option code with the six EP constants in order and returns the
        /// default value with the first matching flag added; an option that matches none of them
        /// returns the default unchanged.
        /// </summary>
        protected override EnhancedPhaseNoiseType DetermineLicenseKeyValue(PhysicalLicenseKey licenseKey)
        {
            var retValue = default(EnhancedPhaseNoiseType);
            var info = LicenseHandler.GetPhysicalLicenseInfo(licenseKey);
            if (info.FeatureData.Option.Equals(EnhancedPhaseNoise.EP0_OPTION_CODE) && !IsSet(retValue, EnhancedPhaseNoiseType.Option0))
            {
                retValue = CombineValues(retValue, EnhancedPhaseNoiseType.Option0);
            }
            else if (info.FeatureData.Option.Equals(EnhancedPhaseNoise.EP1_OPTION_CODE) && !IsSet(retValue, EnhancedPhaseNoiseType.Option1))
            {
                retValue = CombineValues(retValue, EnhancedPhaseNoiseType.Option1);
            }
            else if (info.FeatureData.Option.Equals(EnhancedPhaseNoise.EP2_OPTION_CODE) && !IsSet(retValue, EnhancedPhaseNoiseType.Option2))
            {
                retValue = CombineValues(retValue, EnhancedPhaseNoiseType.Option2);
            }
            else if (info.FeatureData.Option.Equals(EnhancedPhaseNoise.EP3_OPTION_CODE) && !IsSet(retValue, EnhancedPhaseNoiseType.Option3))
            {
                retValue = CombineValues(retValue, EnhancedPhaseNoiseType.Option3);
            }
            else if (info.FeatureData.Option.Equals(EnhancedPhaseNoise.EP4_OPTION_CODE) && !IsSet(retValue, EnhancedPhaseNoiseType.Option4))
            {
                retValue = CombineValues(retValue, EnhancedPhaseNoiseType.Option4);
            }
            else if (info.FeatureData.Option.Equals(EnhancedPhaseNoise.EP5_OPTION_CODE) && !IsSet(retValue, EnhancedPhaseNoiseType.Option5))
            {
                retValue = CombineValues(retValue, EnhancedPhaseNoiseType.Option5);
            }

            return retValue;
        }
    }

    public class EnhancedPhaseNoise : LogicalLicenseBase
    {
        #region Constants
        /// <summary>
        /// These are the key option codes that DetermineLicenseKeyValue maps to Option0 through
        /// Option5, in the same order.
        /// </summary>
        internal const string EP0_OPTION_CODE = "EP0";
        internal const string EP1_OPTION_CODE = "EP1";
        internal const string EP2_OPTION_CODE = "EP2";
        internal const string EP3_OPTION_CODE = "EP3";
        internal const string EP4_OPTION_CODE = "EP4";
        internal const string EP5_OPTION_CODE = "EP5";
        #endregion

        #region Constructor
        public EnhancedPhaseNoise()
        {
            Feature = "EnhancedPhaseNoise";
            DisplayFeature = Feature;
            AddId(LicenseSpecialGroupEnum.EnhPhaseNoiseLicenseGroup, true);

            UpdatePreferredIdOnProperyChanged = true;
        }
        #endregion

        protected override void CreatePropertyAndEvaluator(out ILogicalLicensePropertyBase property, out LogicalLicenseEvaluatorBase evaluator)
        {
            // The property is named after the runtime type, and the evaluator wraps the same
            // instance that is returned through the property parameter.
            var prop = new EnhancedPhaseNoiseProperty(GetType().Name);
            property = prop;
            evaluator = new LogicalLicenseEvaluator<EnhancedPhaseNoiseType,EnhancedPhaseNoiseProperty>(prop);
        }
    }
}
