using System.Collections.Generic;
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.Types;

namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// Logical license for external digitizer control. The EDC option is its own id, and each
    /// licensed IF-out option found as a prerequisite adds a feature flag to the result.
    /// </summary>
    public class ExternalDigitizerControl : LogicalLicenseBase
    {
        #region Constants

        internal const string EDC_OPTION_CODE = "EDC";
        private const string SECOND_IF_OUT_OPTION_CODE = "CR3";
        private const string ARBITRARY_IF_OUT_OPTION_CODE = "CRP";
        private const string EXTERNAL_IF_OUT_OPTION_CODE = "CRW";
        private const string H1G_IF_OUT_OPTION_CODE = "H1G";
        private const string B1G_IF_OUT_OPTION_CODE = "B1G";
        #endregion

        /// <summary>
        /// Both 1 GHz bandwidth options are accepted through one special-group filter and map to
        /// the same ExternalIfOut1GHzBW flag.
        /// </summary>
        private readonly string[] OptionCodes1GHzBW = { H1G_IF_OUT_OPTION_CODE, B1G_IF_OUT_OPTION_CODE };
        #region members

        /// <summary>
        /// Class for keeping track of the prerequisite licenses to enable EDC
        /// </summary>
        protected class EdcPrerequisitesState : PrerequisitesState
        {
            #region properties

            /// <summary>
            /// The prerequisite licenses which are available
            /// </summary>
            public ExternalDigitizerControlLicensedFeatures LicensedPrerequisites { get; private set; }

            #endregion

            #region constructors

            /// <summary>
            /// Shared with the owning license, so prerequisite options resolve through the same
            /// table the constructor fills.
            /// </summary>
            private SortedDictionary<string, ExternalDigitizerControlLicensedFeatures> _optionToEnumMap;

            /// <summary>
            /// Creates an object to track prerequisite licenses for EDC
            /// </summary>
            /// <param name="optionToEnumMap">A map for converting licence codes to license features.</param>
            public EdcPrerequisitesState(SortedDictionary<string, ExternalDigitizerControlLicensedFeatures> optionToEnumMap)
            {
                // Starts unsatisfied with no features; Reset restores this state before each
                // evaluation pass.
                Satisfied = false;
                LicensedPrerequisites = ExternalDigitizerControlLicensedFeatures.None;
                _optionToEnumMap = optionToEnumMap;
            }

            #endregion

            #region methods

            /// <summary>
            /// Used to evaluate the status of a physical license which is a prerequisite.  Marks the prerequisites as
            /// satisfied when the license is licensed, and adds the feature it enables to the licensed prerequisites.
            /// </summary>
            /// <param name="prerequisiteLicense">Prerequisite physical license to evaluate.</param>
            public override void Evaluate(IPhysicalLicenseInfo prerequisiteLicense)
            {
                // A missing license leaves the state unchanged, so it can neither satisfy nor
                // clear anything.
                if (prerequisiteLicense == null)
                    return;

                // Once one prerequisite is licensed, Satisfied stays true for the rest of the
                // pass; later unlicensed ones cannot clear it.
                Satisfied = Satisfied || prerequisiteLicense.State == PhysicalLicenseState.Licensed;

                if (prerequisiteLicense.State == PhysicalLicenseState.Licensed)
                {
                    // A licensed option with no entry in the map still satisfies the prerequisite
                    // but contributes no feature flag.
                    string opt = prerequisiteLicense.TemplateData.Option;
                    if (_optionToEnumMap.ContainsKey(opt))
                        LicensedPrerequisites |= _optionToEnumMap[opt];
                }
            }

            /// <summary>
            /// Restores the licensed prerequisites and unsatisfied prerequisite back to it's starter values.
            /// </summary>
            public void Reset()
            {
                LicensedPrerequisites = ExternalDigitizerControlLicensedFeatures.None;
                Satisfied = false;
            }

            /// <summary>
            /// Returns state of the prerequisite licenses for dev only
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                return string.Format("{0} - Licensed Prerequisites: {1}", (Satisfied ? "Satified" : "Not Satisfied"), LicensedPrerequisites);
            }

            #endregion
        }

        private EdcPrerequisitesState _prerequisiteState;

        private SortedDictionary<string, ExternalDigitizerControlLicensedFeatures> _optionToEnumMap;

        // Required declaration.  LicenseBase will call InitializePrerequisiteState before attempting to
        // evaluate the prerequisite licenses.
        protected override PrerequisitesState InitializePrerequisiteState()
        {
            // The same state object is reused, so it must be reset here or flags from an earlier
            // evaluation would carry over.
            _prerequisiteState.Reset();
            return _prerequisiteState;
        }
        #endregion

        #region constructors

        /// <summary>
        /// Defines an External Digitizer Control Capability
        /// </summary>
        public ExternalDigitizerControl()
        {
            Feature = "ExternalDigitizerControl";
            DisplayFeature = Feature;
            _optionToEnumMap = new SortedDictionary<string, ExternalDigitizerControlLicensedFeatures>();
            _optionToEnumMap.Add(SECOND_IF_OUT_OPTION_CODE, ExternalDigitizerControlLicensedFeatures.SecondIfOut);
            _optionToEnumMap.Add(ARBITRARY_IF_OUT_OPTION_CODE, ExternalDigitizerControlLicensedFeatures.ArbitraryIfOut);
            _optionToEnumMap.Add(EXTERNAL_IF_OUT_OPTION_CODE, ExternalDigitizerControlLicensedFeatures.ExternalIfOut);
            _optionToEnumMap.Add(H1G_IF_OUT_OPTION_CODE, ExternalDigitizerControlLicensedFeatures.ExternalIfOut1GHzBW);
            // H1G and B1G give the same flag, so holding both licenses yields nothing more than
            // holding one.
            _optionToEnumMap.Add(B1G_IF_OUT_OPTION_CODE, ExternalDigitizerControlLicensedFeatures.ExternalIfOut1GHzBW);

            // This is the EDC license.  It becomes asserted when found.
            _prerequisiteState = new EdcPrerequisitesState(_optionToEnumMap);
            // The EDC option itself is the id this license asserts on; the IF-out options below
            // only add prerequisite flags.
            AddId(EDC_OPTION_CODE, GroupByEnum.Option);

            // The second IF and arbitrary IF outputs count as prerequisites only when this
            // unsupported feature switch is on; otherwise only CRW and the 1 GHz options do.
            if (UnsupportedFeature.Enabled("EDCwithAnyCRx"))
            {
                // Add each Prerequisite license.
                AddPrerequisitePhysicalLicense(SECOND_IF_OUT_OPTION_CODE, GroupByEnum.Option);
                AddPrerequisitePhysicalLicense(ARBITRARY_IF_OUT_OPTION_CODE, GroupByEnum.Option);
            }
            
            AddPrerequisitePhysicalLicense(EXTERNAL_IF_OUT_OPTION_CODE, GroupByEnum.Option);

            // Matches unsupported-application licenses but accepts only those whose option is H1G
            // or B1G.
            AddPrerequisitePhysicalLicense(LicenseSpecialGroupEnum.UnsupportedApplication, new SpecialGroupAcceptOptSubsetFilter(LicenseSpecialGroupEnum.UnsupportedApplication, OptionCodes1GHzBW), true);
        }

        /// <summary>
        /// The features the EDC is licensed for (ie. which IF outputs it can be used with)
        /// </summary>
        public ExternalDigitizerControlLicensedFeatures LicensedFeatures
        {
            // Reads the property created in CreatePropertyAndEvaluator, so it must not be called
            // before that method has run.
            get { return _edcProperty.Value; }
        }

        /// <summary>
        /// Returns true if if EDC is licensed with output options.
        /// </summary>
        public bool IsAnyEdcSupportedIFOutLicensed
        {
            // True when at least one bit of the EdcSupportedIfOut mask is present in the licensed
            // features.
            get { return AreAnySet(LicensedFeatures, ExternalDigitizerControlLicensedFeatures.EdcSupportedIfOut); }
        }

        /// <summary>
        /// Returns true if if EDC is licensed.
        /// </summary>
        public bool IsEdcLicensed
        {
            get { return IsSet(LicensedFeatures, ExternalDigitizerControlLicensedFeatures.Edc); }
        }

        /// <summary>
        /// Given a flags property value and a desired state value, evaluates whether all flags required in
        /// desired state are set in property state value.
        /// </summary>
        /// <param name="value"> Value that contains flags.</param>
        /// <param name="mask">Bit Mask of flags that all must be true in value in order for this method to return true</param>
        /// <returns>True if all flags in desired state are set.  False if one or more flags in desired state are is not set.</returns>
        public static bool IsSet(ExternalDigitizerControlLicensedFeatures value, ExternalDigitizerControlLicensedFeatures mask)
        {
            // An empty mask always gives true, because zero masked bits equal the mask.
            return ((value & mask) == mask);
        }


        /// <summary>
        /// Determines whether any of the desired state flags are currently set.
        /// </summary>
        /// <param name="value">Value that contains flags.</param>
        /// <param name="mask">Bit Mask of flags that must be true in value in order for this method to return true</param>
        /// <returns>True if any flag in desired state are set.  False if none of the flags in the desired state are set.</returns>
        public static bool AreAnySet(ExternalDigitizerControlLicensedFeatures value, ExternalDigitizerControlLicensedFeatures mask)
        {
            // An empty mask always gives false.
            return ((value & mask) != 0);
        }


        /// <summary>
        /// Protected get method for the state of ExternalDigitizerControlLicensedFeatures in the EDC Prerequisite State.
        /// </summary>
        protected ExternalDigitizerControlLicensedFeatures GetLicensedPrerequisites()
        {
            // Falls back to None when the prerequisite state has not been created.
            return _prerequisiteState != null ? _prerequisiteState.LicensedPrerequisites : ExternalDigitizerControlLicensedFeatures.None;
        }

        /// <summary>
        /// Required routine for instantiating the property for tracking when this licence is active, and the evaluator which is
        /// used when evaluating this license.
        /// </summary>
        /// <param name="property">Defined by the method and returned to the caller.</param>
        /// <param name="evaluator">Defined by the method and returned to the caller.</param>
        protected override void CreatePropertyAndEvaluator(out ILogicalLicensePropertyBase property, out LogicalLicenseEvaluatorBase evaluator)
        {
            // Passes a delegate rather than a value, so the property reads the prerequisite flags
            // current at evaluation time.
            _edcProperty = new EdcProperty(GetType().Name, GetLicensedPrerequisites);
            property = _edcProperty;
            evaluator = new LogicalLicenseEvaluator<ExternalDigitizerControlLicensedFeatures, EdcProperty>(_edcProperty);
        }

        private EdcProperty _edcProperty;
        #endregion
    }
}
