using System;
using System.Linq;
using Agilent.SA.BaseTypes;
using Agilent.SA.Instrument;
using Agilent.SA.InstInterfaces;
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.LogicalLicenses;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenses;
using Keysight.SA.InstConfInterfaces;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The values of the property licenses Preamplifier to EMC, from options the tests make available.
    /// </summary>
    public class PropertyLicenseTestsA
    {
        /// <summary>The handler's licenses of the features, from a catalog of the test's own.</summary>
        private static PhysicalLicenseBase[] Add(params string[] features)
        {
            TestHost.AddFactory(f => Array.ForEach(features, feature => f.Feature(feature)), features[0]);
            return features.Select(feature => (PhysicalLicenseBase)TestHost.Handler.GetPhysicalLicenseInfo(
                new PhysicalLicenseKey(feature, "1.000"))).ToArray();
        }

        /// <summary>Makes the licenses available (Added) or takes them back (Removed).</summary>
        private static void Set(bool available, params PhysicalLicenseBase[] licenses)
        {
            foreach (PhysicalLicenseBase license in licenses)
            {
                license.State = available ? PhysicalLicenseState.Available : PhysicalLicenseState.NotLicensed;
                license.Notify(available ? PhysicalLicenseEventType.Added : PhysicalLicenseEventType.Removed);
            }
        }

        /// <summary>Creates and initializes a logical license on the given model, then puts the model back.</summary>
        private static T Create<T>(Func<T> create, string model = TestHost.Model) where T : LogicalLicenseBase
        {
            var config = (XsaConfiguration)InstrumentServiceProvider.GetService<IxSAConfiguration>();
            string previous = config.ModelNumber;
            T license;
            try
            {
                config.ModelNumber = model;
                license = create();
            }
            finally
            {
                config.ModelNumber = previous;
            }
            license.Initialize();
            return license;
        }

        /// <summary>The value the license's property computes for the physical license.</summary>
        private static object ValueOf(LogicalLicenseBase license, PhysicalLicenseBase physical)
        {
            return license.Property.GetValueAsObject(physical.Key);
        }

        /// <summary>
        /// The license turns on with the first option and its value, takes the value of both when the
        /// second comes, keeps the second's when the first goes, and turns off when both are gone.
        /// </summary>
        private static void AssertFollowsOptions(LogicalLicenseBase license, PhysicalLicenseBase[] options, object first, object both, object second)
        {
            try
            {
                Set(true, options[0]);
                Assert.True(license.State);
                Assert.Equal(first, license.Property.ValueAsObject);
                Set(true, options[1]);
                Assert.Equal(both, license.Property.ValueAsObject);
                Set(false, options[0]);
                Assert.True(license.State);
                Assert.Equal(second, license.Property.ValueAsObject);
                Set(false, options[1]);
                Assert.False(license.State);
            }
            finally
            {
                license.Dispose();
                Set(false, options);
            }
        }

        // J9: Preamplifier follows the options of the INTERNAL_PREAMP group, its value the highest
        // preamp frequency among them.
        [Fact]
        public void Preamplifier_FollowsItsGroupOptions()
        {
            PhysicalLicenseBase[] p = TestHost.AddPredefinedOptions(LicenseSpecialGroupEnum.INTERNAL_PREAMP, "P04", "P08");
            AssertFollowsOptions(Create(() => new Preamplifier()), p, 3.9e9, 8.4e9, 8.4e9);
        }

        // J9: TrackingGenerator follows the options of the INT_TRACK_GEN group, its value the
        // highest generator frequency among them.
        [Fact]
        public void TrackingGenerator_FollowsItsGroupOptions()
        {
            PhysicalLicenseBase[] p = TestHost.AddPredefinedOptions(LicenseSpecialGroupEnum.INT_TRACK_GEN, "T06", "T13");
            AssertFollowsOptions(Create(() => new TrackingGenerator()), p, 6.05e9, 13.8e9, 13.8e9);
        }

        // Preamplifier and TrackingGenerator: the 3 and 7 GHz options on N9000A/N9000B/M9290A;
        // other options give 0.
        [Fact]
        public void PreampAndTrackingGenerator_ModelRules()
        {
            PhysicalLicenseBase[] p = Add("N9099B-P03", "N9099B-P07", "N9099B-T03", "N9099B-T07");
            var preamp = Create(() => new Preamplifier(), "N9000B");
            var tgM9290 = Create(() => new TrackingGenerator(), "M9290A");
            var tgN9000 = Create(() => new TrackingGenerator(), "N9000A");
            try
            {
                Assert.Equal(3e9, ValueOf(preamp, p[0]));
                Assert.Equal(7.5e9, ValueOf(preamp, p[1]));
                Assert.Equal(0.0, ValueOf(preamp, p[2]));
                Assert.Equal(3.08e9, ValueOf(tgM9290, p[2]));
                Assert.Equal(7.575e9, ValueOf(tgM9290, p[3]));
                Assert.Equal(7.5e9, ValueOf(tgN9000, p[3]));
            }
            finally
            {
                preamp.Dispose();
                tgM9290.Dispose();
                tgN9000.Dispose();
            }
        }

        // J9: FrequencyRange defines the options of the FrequencyRangeGroup, follows them and finds
        // the smallest one that covers a frequency.
        [Fact]
        public void FrequencyRange_FollowsItsGroupOptions()
        {
            PhysicalLicenseBase[] p = TestHost.AddPredefinedOptions(LicenseSpecialGroupEnum.FrequencyRangeGroup, "507", "513");
            var range = Create(() => new FrequencyRange());
            string covering = ((IFrequencyRangeFeatureFinder)range).FindDefinedFeature(5e9);
            AssertFollowsOptions(range, p, 7e9, 13.6e9, 13.6e9);
            Assert.Equal("507", covering);
        }

        // FrequencyRangeProperty on options a model defines: the option is translated to the
        // model's prefix, then its suffix and the model decide the frequency.
        [Fact]
        public void FrequencyRangeProperty_DefinedOptions()
        {
            PhysicalLicenseBase[] p = Add("N9099B-503", "N9099B-526");
            var here = new FrequencyRangeProperty("FrequencyRange", TestHost.Model, o => o.StartsWith("5"), o => o);
            Assert.Equal(3.6e9, here.GetValueAsObject(p[0].Key));
            Assert.Equal(26.5e9, here.GetValueAsObject(p[1].Key));
            Assert.Equal(0.0, here.GetOptionFrequency("F26"));
            var m9290 = new FrequencyRangeProperty("FrequencyRange", "M9290A", o => o.StartsWith("F"), o => "F" + o.Substring(1));
            Assert.Equal(3e9, m9290.GetOptionFrequency("503"));
        }

        // J9: NoiseFloorExtension, NFE and NF2 in a slot give the preamp modes.
        [Fact]
        public void NoiseFloorExtension_FlagsFromOptions()
        {
            PhysicalLicenseBase[] p = Add("N9099B-NFE", "N9099B-NF2");
            var nfe = Create(() => new NoiseFloorExtension());
            try
            {
                Set(true, p[0]);
                Assert.True(nfe.State);
                Assert.Equal(NoiseFloorExtensionType.PREAMP_NOT_BYPASSED, nfe.Property.ValueAsObject);
                Set(true, p[1]);
                Assert.Equal(NoiseFloorExtensionType.PREAMP_NOT_BYPASSED | NoiseFloorExtensionType.PREAMP_BYPASSED, nfe.Property.ValueAsObject);
                Set(false, p);
                Assert.False(nfe.State);
                Assert.Equal(NoiseFloorExtensionType.NO_NOISE_FLOOR_EXTENSIONS, nfe.Property.ValueAsObject);
            }
            finally
            {
                Set(false, p);
                nfe.Dispose();
            }
        }

        // J9: EnhancedPhaseNoise follows the options of the EnhPhaseNoiseLicenseGroup, its value the
        // grade bits of them.
        [Fact]
        public void EnhancedPhaseNoise_FollowsItsGroupOptions()
        {
            PhysicalLicenseBase[] p = TestHost.AddPredefinedOptions(LicenseSpecialGroupEnum.EnhPhaseNoiseLicenseGroup, "EP2", "EP3");
            AssertFollowsOptions(Create(() => new EnhancedPhaseNoise()), p, EnhancedPhaseNoiseType.Option2,
                EnhancedPhaseNoiseType.Option2 | EnhancedPhaseNoiseType.Option3, EnhancedPhaseNoiseType.Option3);
        }

        // J9: InformationBW follows the options of the FullCapabilityGroup and the CAL option
        // (IqBandwidth), its value the largest bandwidths among them.
        [Fact]
        public void InformationBW_FollowsItsGroupOptionsAndCal()
        {
            PhysicalLicenseBase b25 = TestHost.AddPredefinedOptions(LicenseSpecialGroupEnum.FullCapabilityGroup, "B25")[0];
            PhysicalLicenseBase cal = Add("N9099B-CAL")[0];
            var bw = Create(() => new InformationBW());
            try
            {
                Set(true, b25);
                Assert.True(bw.State);
                Assert.Equal(0, new InformationBwMaximums(25e6, 25e6, 25e6, 50e6).CompareTo(bw.Property.ValueAsObject));
                Set(true, cal);
                Assert.Equal(0, new InformationBwMaximums(25e6, 1e9, 40e6, 80e6).CompareTo(bw.Property.ValueAsObject));
                Set(false, b25);
                Assert.True(bw.State);
                Assert.Equal(0, new InformationBwMaximums(25e6, 1e9, 40e6, 80e6).CompareTo(bw.Property.ValueAsObject));
                Set(false, cal);
                Assert.False(bw.State);
                Assert.Equal(0, new InformationBwMaximums().CompareTo(bw.Property.ValueAsObject));
            }
            finally
            {
                bw.Dispose();
                Set(false, b25, cal);
            }
        }

        // InformationBW: B1X is 140 MHz, 160 MHz on M9420A and unknown on E7760A, where CAL is 2.1 GHz.
        [Fact]
        public void InformationBW_ModelOptionCodes()
        {
            PhysicalLicenseBase[] p = Add("N9099B-B1X", "N9099B-CAL");
            var here = Create(() => new InformationBW());
            var m9420 = Create(() => new InformationBW(), "M9420A");
            var e7760 = Create(() => new InformationBW(), "E7760A");
            try
            {
                Assert.Equal(140e6, ((InformationBwMaximums)ValueOf(here, p[0])).WideRF);
                Assert.Equal(160e6, ((InformationBwMaximums)ValueOf(m9420, p[0])).WideRF);
                Assert.Equal(0, new InformationBwMaximums().CompareTo(ValueOf(e7760, p[0])));
                Assert.Equal(0, new InformationBwMaximums(2.1e9, 2.1e9, 2.1e9, 2.1e9).CompareTo(ValueOf(e7760, p[1])));
            }
            finally
            {
                here.Dispose();
                m9420.Dispose();
                e7760.Dispose();
            }
        }

        // J9: TrueMimo, the largest inputs and outputs of the M22 to MTS options.
        [Fact]
        public void TrueMimo_MaximumsFromOptions()
        {
            PhysicalLicenseBase[] p = Add("N9099B-M22", "N9099B-MTS");
            var mimo = Create(() => new TrueMimo());
            try
            {
                Set(true, p[0]);
                Assert.True(mimo.State);
                Assert.Equal(0, new TrueMimoMaximums(2, 2).CompareTo(mimo.Property.ValueAsObject));
                Set(true, p[1]);
                Assert.Equal(0, new TrueMimoMaximums(8, 8).CompareTo(mimo.Property.ValueAsObject));
                Set(false, p);
                Assert.False(mimo.State);
                Assert.Equal(0, new TrueMimoMaximums().CompareTo(mimo.Property.ValueAsObject));
            }
            finally
            {
                Set(false, p);
                mimo.Dispose();
            }
        }

        // J9: MpaPortBalance, the PB1 and PB2 port balance limits.
        [Fact]
        public void MpaPortBalance_LimitsFromOptions()
        {
            PhysicalLicenseBase[] p = Add("N9099B-PB1", "N9099B-PB2");
            var balance = Create(() => new MpaPortBalance());
            try
            {
                Set(true, p[0]);
                Assert.True(balance.State);
                Assert.Equal(0, new MpaPortBalanceInfo(8, 20, 0).CompareTo(balance.PortBalanceInfo));
                Set(true, p[1]);
                Assert.Equal(0, new MpaPortBalanceInfo(20, 100, 0).CompareTo(balance.PortBalanceInfo));
                Set(false, p);
                Assert.False(balance.State);
                Assert.Equal(0, new MpaPortBalanceInfo().CompareTo(balance.PortBalanceInfo));
            }
            finally
            {
                Set(false, p);
                balance.Dispose();
            }
        }

        // J9: MultiportAdapter, on with the MPT (temporary adapter) option.
        [Fact]
        public void MultiportAdapter_FollowsOption()
        {
            PhysicalLicenseBase mpa = Add("N9099B-MPT")[0];
            var adapter = Create(() => new MultiportAdapter());
            try
            {
                Set(true, mpa);
                Assert.True(adapter.State);
                Set(false, mpa);
                Assert.False(adapter.State);
            }
            finally
            {
                Set(false, mpa);
                adapter.Dispose();
            }
        }

        // MpaPortBalance and MultiportAdapter take the RFO option only on E6607A/E6607B.
        [Fact]
        public void RfoOption_OnlyOnRfOutModels()
        {
            PhysicalLicenseBase rfo = Add("N9099B-RFO")[0];
            var balance = Create(() => new MpaPortBalance(), "E6607A");
            var adapter = Create(() => new MultiportAdapter(), "E6607B");
            var balanceHere = Create(() => new MpaPortBalance());
            var adapterHere = Create(() => new MultiportAdapter());
            try
            {
                Set(true, rfo);
                Assert.True(balance.State);
                Assert.Equal(0, new MpaPortBalanceInfo(20, 20, 0).CompareTo(balance.PortBalanceInfo));
                Assert.True(adapter.State);
                Assert.False(balanceHere.State);
                Assert.False(adapterHere.State);
            }
            finally
            {
                Set(false, rfo);
                foreach (LogicalLicenseBase license in new LogicalLicenseBase[] { balance, adapter, balanceHere, adapterHere })
                {
                    license.Dispose();
                }
            }
        }

        // J9: EMC, the EMC option and the N6141A EMI receiver application.
        [Fact]
        public void Emc_DictionaryFromLicenses()
        {
            PhysicalLicenseBase[] p = Add("N9099B-EMC", "N6141A-2FP");
            var emc = Create(() => new EMC());
            try
            {
                Func<string, bool> value = key => ((EMC.EmcLicenseDictionary)emc.Property.ValueAsObject)[key];
                Set(true, p[0]);
                Assert.True(emc.State);
                Assert.True(value(EMC.EmcOptionKey));
                Assert.False(value(EMC.EmiReceiverKey));
                Set(true, p[1]);
                Assert.True(value(EMC.EmiReceiverKey));
                Set(false, p);
                Assert.False(emc.State);
                Assert.False(value(EMC.EmcOptionKey) || value(EMC.EmiReceiverKey));
            }
            finally
            {
                Set(false, p);
                emc.Dispose();
            }
        }
    }
}
