using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;

namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// Property holding the maximum input and output counts licensed by the True MIMO options.
    /// </summary>
    public class TrueMimoProperty : LogicalLicensePropertyBase<TrueMimoMaximums>
    {
        /// <summary>
        /// Instantiates the LogicalLicensePropertyBase with a name of the logical license instance that owns this TrueMimo property
        /// </summary>
        /// <param name="logLicName">Typically pass this to the Owning Logical Licenses type.</param>
        public TrueMimoProperty(string logLicName)
            : base(logLicName, new TrueMimoMaximums())
        {
            // Replaces the value passed to base with one built from the defaults, so Value is
            // never left unset.
            ResetValue();
        }

        /// <summary>
        /// Required property getter for any LogicalLicenseProperty.  Used to return a licensed result by implementing interfaces.
        /// </summary>
        public override TrueMimoMaximums Value { get; protected set; }
        
        /// <summary>
        /// Required method for each logical license to implement for clearing all prerequisite state values
        /// </summary>
        protected override void ResetValue()
        {
            // start both the input and output port counts at their default values.
            Value = new TrueMimoMaximums(DefaultValue.MaxDutInputs, DefaultValue.MaxDutOutputs);
        }


        /// <summary>
        /// Required method for each logical license to update the licence prerequisite values for managing how many ports are present in the new hardware configuration.
        /// </summary>
        /// <param name="other">A Truemimo Maximum value of inputs provided by licenses which specify a response value.</param>
        /// <returns>A boolean value indicating whether the licensed maximums changed.</returns>
        protected override bool UpdateValue(TrueMimoMaximums other)
        {
            // check TrueMimoMaximums to see if we need to update Value, return TRUE if necessary
            return Value.UpdateWithMaxInOut(other);

        }

        /// <summary>
        /// Required method for each logical license to support the duplication of its value.
        /// </summary>
        /// <param name="value">The value to copy.</param>
        /// <returns></returns>
        public override TrueMimoMaximums CopyValue(TrueMimoMaximums value)
        {
            // Makes a new instance so the copy does not share state with the source.
            return new TrueMimoMaximums(value.MaxDutInputs, value.MaxDutOutputs);
        }


        /// <summary>
        /// User defined method for determining what value to assign to this state when the supplied physical licensekey is present.
        /// </summary>
        /// <param name="licenseKey">The license key to evaluate to determine the value to set </param>
        /// <returns>The value to assign when the indicated key is present</returns>
        protected override TrueMimoMaximums DetermineLicenseKeyValue(PhysicalLicenseKey licenseKey)
        {
            // TrueMimoMaximum structure uses Inputs and Outputs independently, default to 1
            int numInputs = 1;
            // A key whose option is not recognised, or that has no option, still gives 1 input and
            // 1 output.
            int numOutputs = 1;

            IPhysicalLicenseInfo info = LicenseHandler.GetPhysicalLicenseInfo(licenseKey);
            // A missing license or one without an option becomes an empty string, which matches no
            // code and keeps the 1x1 default.
            string opt = info != null && info.FeatureData.UsesOption ? info.FeatureData.Option : string.Empty;

            if (opt.Equals(TrueMimo.TRUE_MIMO_M22_OPTION_CODE))
            {
                numInputs = 2;
                numOutputs = 2;
            }
            else if (opt.Equals(TrueMimo.TRUE_MIMO_M33_OPTION_CODE))
            {
                numInputs = 3;
                numOutputs = 3;
            }
            else if (opt.Equals(TrueMimo.TRUE_MIMO_M44_OPTION_CODE) || opt.Equals(TrueMimo.TRUE_MIMO_MMO_OPTION_CODE))
            {
                // M44 and MMO both give 4x4.
                numInputs = 4;
                numOutputs = 4;
            }
            else if (opt.Equals(TrueMimo.TRUE_MIMO_MTS_OPTION_CODE))
            {
                // Example: an MTS key gives 8 inputs and 8 outputs.
                numInputs = 8;
                numOutputs = 8;
            }

            return new TrueMimoMaximums(numInputs, numOutputs);
        }
    }
}
