using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;


namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// Each option listed here gives a fixed port count in TrueMimoProperty; a new code must be
    /// added in both places.
    /// </summary>
    public class TrueMimo : LogicalLicenseBase
    {
        #region Implementation
        internal const string TRUE_MIMO_M22_OPTION_CODE = "M22";
        internal const string TRUE_MIMO_M33_OPTION_CODE = "M33";
        internal const string TRUE_MIMO_M44_OPTION_CODE = "M44";
        internal const string TRUE_MIMO_MMO_OPTION_CODE = "MMO";
        internal const string TRUE_MIMO_MTS_OPTION_CODE = "MTS";
        #endregion
        /// <summary>
        /// Defines True MIMO
        /// </summary>
        public TrueMimo()
        {
            Feature = "TrueMimo";
            DisplayFeature = Feature;
            AddId(TRUE_MIMO_M22_OPTION_CODE, GroupByEnum.Option); // true mimo 2x2, M22
            AddId(TRUE_MIMO_M33_OPTION_CODE, GroupByEnum.Option); // true mimo 3x3, M33
            AddId(TRUE_MIMO_M44_OPTION_CODE, GroupByEnum.Option); // true mimo 4x4, M44
            AddId(TRUE_MIMO_MMO_OPTION_CODE, GroupByEnum.Option); // true mimo 4x4, MMO
            AddId(TRUE_MIMO_MTS_OPTION_CODE, GroupByEnum.Option); // true mimo 8x8, MTS
        }

        /// <summary>
        /// Required routine for instantiating the property for tracking when this licence is active, and the evaluator which is
        /// used when evaluating this license.
        /// </summary>
        /// <param name="property">Defined by the method and returned to the caller.</param>
        /// <param name="evaluator">Defined by the method and returned to the caller.</param>
        protected override void CreatePropertyAndEvaluator(out ILogicalLicensePropertyBase property, out LogicalLicenseEvaluatorBase evaluator)
        {
            // our customized class tracks both Inputs and Outputs
            TrueMimoProperty tmp = new TrueMimoProperty(GetType().Name);
            // Evaluation goes through TrueMimoProperty.DetermineLicenseKeyValue, then
            // UpdateWithMaxInOut merges the counts from each key.
            property = tmp;
            // Assign our evaluator to logic that looks up what to output into the logical license state (through the TrueMimoProperty Value, through
            // the DetermineLicenseKeyValues function
            evaluator = new LogicalLicenseEvaluator<TrueMimoMaximums, TrueMimoProperty>(tmp);
        }
    }
}
