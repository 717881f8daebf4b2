/*
 * Derives MPA port balance limits from license keys as MpaPortBalanceInfo values. Each value holds
 * a maximum port imbalance and a maximum and minimum external loss. The property copies, resets
 * and merges these values through MpaPortBalanceInfo's own constructors and UpdateWithMaxValues.
 */
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.Instrument;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.BaseTypes;
using Agilent.SA.LicenseCommonInterfaces;

namespace Agilent.SA.LogicalLicenses
{
    public class MpaPortBalanceProperty : LogicalLicensePropertyBase<MpaPortBalanceInfo>
    {
        #region Constructor
        public MpaPortBalanceProperty(string logLicName)
            : base(logLicName, new MpaPortBalanceInfo())
        {
        }
        #endregion

        #region ILogicalLicenseProperty methods
        public override MpaPortBalanceInfo Value { get; protected set; }

        public override MpaPortBalanceInfo CopyValue(MpaPortBalanceInfo value)
        {
            return new MpaPortBalanceInfo(value.MaxPortImbalance, value.MaxExternalLoss, value.MinExternalLoss);
        }

        protected override void ResetValue()
        {
            // Replaces Value with a new default object instead of reusing DefaultValue.
            Value = new MpaPortBalanceInfo();
        }

        protected override bool UpdateValue(MpaPortBalanceInfo other)
        {
            // The merge is delegated to UpdateWithMaxValues on the current Value, and its result
            // is passed back to the caller.
            return Value.UpdateWithMaxValues(other);
        }

        protected override MpaPortBalanceInfo DetermineLicenseKeyValue(PhysicalLicenseKey licenseKey)
        {
            IPhysicalLicenseInfo physLicInfo = LicenseHandler.GetPhysicalLicenseInfo(licenseKey);
            // These defaults apply to keys with no option or an unlisted one: PORT_BALANCE_8dB
            // imbalance, PORT_BALANCE_20dB maximum loss and a minimum of 0. They are identical to
            // the "PB1" limits.
            var portImbalanceLimit = MpaPortBalanceInfo.PORT_BALANCE_8dB;
            var maximumExternalLoss = MpaPortBalanceInfo.PORT_BALANCE_20dB;

            var minimumExternalLoss = 0;

            var featureFromKey = physLicInfo.FeatureData.UsesOption ? physLicInfo.FeatureData.Option : string.Empty;

            // "RFO" raises the imbalance limit to PORT_BALANCE_20dB and keeps the default loss
            // limits; "PB2" also raises the maximum external loss to PORT_BALANCE_100dB.
            if (featureFromKey.Equals("RFO"))
            {
                // Set to no measurement / off limits
                portImbalanceLimit = MpaPortBalanceInfo.PORT_BALANCE_20dB;
                maximumExternalLoss = MpaPortBalanceInfo.PORT_BALANCE_20dB;
                minimumExternalLoss = 0;
            }
            else if (featureFromKey.Equals("PB1"))
            {
                //Set to PB1 limits - remove the measurement / off limits
                portImbalanceLimit = MpaPortBalanceInfo.PORT_BALANCE_8dB;
                maximumExternalLoss = MpaPortBalanceInfo.PORT_BALANCE_20dB;
                minimumExternalLoss = 0;
            }
            else if (featureFromKey.Equals("PB2"))
            {
                //Set to PB2 limits - remove the measurement / off limits and have max external loss = 100 dB
                portImbalanceLimit = MpaPortBalanceInfo.PORT_BALANCE_20dB;
                maximumExternalLoss = MpaPortBalanceInfo.PORT_BALANCE_100dB;
                minimumExternalLoss = 0;
            }
            
            return new MpaPortBalanceInfo(portImbalanceLimit, maximumExternalLoss, minimumExternalLoss);
        }
        #endregion
    }
}
