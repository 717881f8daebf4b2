//----------------------------
// USINGS
//----------------------------

using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.Utils;

namespace Agilent.SA.LogicalLicenses
{
    /// <summary>
    /// License Key EMU
    /// </summary>
    public class EmcProperty : LogicalLicensePropertyBase<EMC.EmcLicenseDictionary>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="logLicName">Nae of logical license type associated with this Property object.</param>
        public EmcProperty(string logLicName) : base(logLicName, new EMC.EmcLicenseDictionary())
        {
        }

        /// <summary>
        /// Current value of the property; Value supplied to LogicalLicenseEvaluator&lt;typename valueType>.
        /// </summary>
        public override EMC.EmcLicenseDictionary Value {get; protected set;}

        /// <summary>
        /// Copy current value. Used by Evaluator derivative class.
        /// </summary>
        /// <param name="value">Value copy input.</param>
        public override EMC.EmcLicenseDictionary CopyValue(EMC.EmcLicenseDictionary value)
        {
            // A new dictionary is built so later edits to the result never change the source.
            var retVal = new EMC.EmcLicenseDictionary();
            foreach (var item in value)
            {
                // Keys from the source are normally unique, so the overwrite branch only guards
                // against repeated keys.
                if (!retVal.ContainsKey(item.Key))
                {
                    retVal.Add(item.Key, item.Value);
                }
                else
                {
                    retVal[item.Key] = item.Value;
                }
            }
            return retVal;
        }
 
        // Base class overrides

        /// <summary>
        /// Resets value of property to default value.
        /// </summary>
        protected override void ResetValue()
        {
            // Reset restores both keys to false instead of emptying the dictionary, so lookups by
            // EmcOptionKey and EmiReceiverKey keep working.
            Value.Reset();
        }

        /// <summary>
        /// Update the value of the property with license parameters contained in 'other', which has already been checked to produce valid information.
        /// </summary>
        /// <param name="other">EMC dictionary. No match criteria are applicable.</param>
        /// <returns>True if change in value occurred, otherwise false.</returns>
        protected override bool UpdateValue(EMC.EmcLicenseDictionary other)
        {
            // Values only move from false to true: once a feature is enabled in a cycle, a later
            // key cannot disable it.
            bool changing = false;
            foreach (var item in other)
            {
                if (Value.ContainsKey(item.Key))
                {
                    // A key already true is left as is and does not count as a change.
                    if (!Value[item.Key]) // 'false,' but need self-setting case, which assignment will catch
                    {
                        if (item.Value)
                        {
                            Value[item.Key] = item.Value;
                            changing = true;
                        }
                    }
                }
                else
                {
                    // Unknown keys are added with whatever value they carry and always count as a
                    // change.
                    Value.Add(item.Key, item.Value);
                    changing = true;
                }
            }
            return changing;
        }

        /// <summary>
        /// Determines the value of the LogicalLicenseProperty for the derivative class.
        /// </summary>
        /// <param name="licenseKey">Licence key details to use.</param>
        /// <returns>Value for the LogicalLicenseProperty derivative class for the input physical license.</returns>
        protected override EMC.EmcLicenseDictionary DetermineLicenseKeyValue(PhysicalLicenseKey licenseKey)
        {
            // Both tests run on the same key, so one key can set both the EMC option and the EMI
            // receiver entries.
            var pli = LicenseHandler.GetPhysicalLicenseInfo(licenseKey);
            var result = new EMC.EmcLicenseDictionary();
            // Equals throws if Option is null; the shown code assumes every key has an option
            // string.
            if (pli.FeatureData.Option.Equals("EMC"))
            {
                // Only true entries are written; absent keys in the result leave the current value
                // untouched during UpdateValue.
                result[EMC.EmcOptionKey] = true;
            }
            if (pli.FeatureData.BaseId == EMC.EMC_APP_ID)
            {
                result[EMC.EmiReceiverKey] = true;
            }
            return result;
        }
    }
}
