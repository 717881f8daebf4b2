using System;
using System.Linq;
using Agilent.SA.InstInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.LogicalLicenses;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenses;
using Agilent.SA.Types;
using Agilent.SA.Util;
using Keysight.SA.InstConfInterfaces;
using Xunit;
using Edc = Agilent.SA.LogicalLicenseInterfaces.ExternalDigitizerControlLicensedFeatures;

namespace Security.Tests
{
    /// <summary>
    /// Prerequisites and the values of property licenses (EDC, FPGA, UI languages, external
    /// reference, preselector bypass, export restricted, attenuator, DSP, baseband IQ, IF2 out).
    /// </summary>
    public class PropertyLicenseTestsB
    {
        // All physical licenses are made before any logical license of this class exists.
        private static readonly PhysicalLicenseBase EdcOpt = Lic("N9099B-EDC"), Crw = Lic("N9099B-CRW"),
            Cr3 = Lic("N9099B-CR3"), Crp = Lic("N9099B-CRP"), Tds = Lic("N9099B-TDS"), Fs2 = Lic("N9099B-FS2"),
            Emc = Lic("N6141A-1FP"), EmcD = Lic("N6141D-1FP"), EssFwB = Lic("N9060B-1FP"), EssFwA = Lic("N9060A-1FP"),
            Ab6 = Lic("N9099B-AB6"), Abd = Lic("N9099B-ABD"), R13 = Lic("N9099B-R13"), Mpb = Lic("N9099B-MPB"),
            Ft1 = Lic("N9099B-FT1"), Ft2 = Lic("N9099B-FT2"), Rt1 = Lic("N9099B-RT1"), Rt2 = Lic("N9099B-RT2"),
            Fsa = Lic("N9099B-FSA"), Dp2 = Lic("N9099B-DP2"), B40 = Lic("N9099B-B40"), S40 = Lic("N9099B-S40"),
            H1g = Lic("N9099B-H1G");

        private static readonly PhysicalLicenseBase[] All = { EdcOpt, Crw, Cr3, Crp, Tds, Fs2, Emc, EmcD, EssFwB, EssFwA,
            Ab6, Abd, R13, Mpb, Ft1, Ft2, Rt1, Rt2, Fsa, Dp2, B40, S40, H1g };

        private static readonly XsaConfiguration Config = (XsaConfiguration)InstrumentServiceProvider.GetService<IxSAConfiguration>();

        private static PhysicalLicenseBase Lic(string feature)
        {
            return TestHost.AddFactory(f => f.Feature(feature), feature);
        }

        private static void On(params PhysicalLicenseBase[] licenses)
        {
            foreach (var license in licenses)
            {
                license.State = PhysicalLicenseState.Available;
                license.Notify(PhysicalLicenseEventType.Added);
            }
        }

        private static void Off(params PhysicalLicenseBase[] licenses)
        {
            foreach (var license in licenses)
            {
                license.State = PhysicalLicenseState.NotLicensed;
                license.Notify(PhysicalLicenseEventType.Removed);
            }
        }

        /// <summary>
        /// Makes and initializes the license on the given model, runs the check, then puts the
        /// model back, turns the physical licenses off and disposes the license.
        /// </summary>
        private static void With<T>(Action<T> check, string model = TestHost.Model) where T : LogicalLicenseBase, new()
        {
            T license = null;
            try
            {
                Config.ModelNumber = model;
                license = new T();
                license.Initialize();
                check(license);
            }
            finally
            {
                Config.ModelNumber = TestHost.Model;
                Off(All.Where(physical => physical.IsActiveState).ToArray());
                license?.Dispose();
            }
        }

        private static object ValueOf(LogicalLicenseBase license, PhysicalLicenseBase key)
        {
            return license.Property.GetValueAsObject(key.Key);
        }

        // J8: EDC stays off until a prerequisite IF output is available, whichever comes first.
        [Fact]
        public void Edc_StaysOffUntilItsPrerequisiteIsAvailable()
        {
            With<ExternalDigitizerControl>(edc =>
            {
                On(EdcOpt);
                Assert.False(edc.State);
                On(Crw);
                Assert.True(edc.State);
                Off(Crw);
                Assert.False(edc.State);
            });
        }

        // J9: the EDC value is the EDC flag plus the flags of the available prerequisites.
        [Fact]
        public void Edc_ValueFollowsItsPrerequisites()
        {
            With<ExternalDigitizerControl>(edc =>
            {
                On(Crw, EdcOpt);
                Assert.Equal(Edc.ExternalIfOut | Edc.OscilloscopeDigitizer, edc.LicensedFeatures);
                Assert.True(edc.IsEdcLicensed && edc.IsAnyEdcSupportedIFOutLicensed);
                Off(EdcOpt);
                Assert.False(edc.State || edc.IsEdcLicensed);
                Assert.Equal(Edc.ExternalIfOut, edc.LicensedFeatures);
            });
        }

        // CR3 and CRP count only with EDCwithAnyCRx; any one prerequisite is enough.
        [Fact]
        public void Edc_SecondAndArbitraryIfOutCountOnlyWithEDCwithAnyCRx()
        {
            With<ExternalDigitizerControl>(edc =>
            {
                On(Cr3, Crp, EdcOpt);
                Assert.False(edc.State);
                Assert.Equal(Edc.None, edc.LicensedFeatures);
            });
            UnsupportedFeature.EnabledNames.Add("EDCwithAnyCRx");
            try
            {
                With<ExternalDigitizerControl>(edc =>
                {
                    On(Cr3, EdcOpt);
                    Assert.True(edc.State);
                    Assert.Equal(Edc.SecondIfOut | Edc.Edc, edc.LicensedFeatures);
                    On(Crp);
                    Assert.Equal(Edc.SecondIfOut | Edc.ArbitraryIfOut | Edc.Edc, edc.LicensedFeatures);
                });
            }
            finally
            {
                UnsupportedFeature.EnabledNames.Remove("EDCwithAnyCRx");
            }
        }

        // J9: TDS and the EMC application (6141) set their FPGA image flags; FS2 gives the sweep image.
        [Fact]
        public void FpgaCapabilities_FlagsFollowTheirOptions()
        {
            With<FpgaCapabilities>(fpga =>
            {
                On(Tds);
                Assert.True(fpga.State);
                Assert.Equal(FpgaLicensedFeatures.FF2_TDS_LoaderFPGAImage, fpga.Property.ValueAsObject);
                Assert.False(fpga.FpgaTdsLicensed);
                On(Emc);
                Assert.True(fpga.FpgaTdsLicensed);
                Assert.False(fpga.FpgaSweepLicensed || fpga.FpgaLicenseConflict);
                On(Fs2);
                Assert.Equal(FpgaLicensedFeatures.SweepFpgaImage, ValueOf(fpga, Fs2));
                Off(Tds, Emc);
                Assert.False(fpga.State);
                Assert.Equal(FpgaLicensedFeatures.None, fpga.Property.ValueAsObject);
            });
        }

        // The EMC application counts from generation A to C only; merging flags reports a change
        // only when it adds a flag.
        [Fact]
        public void FpgaCapabilities_EmcGenerationDAndFlagMerging()
        {
            With<FpgaCapabilities>(fpga =>
            {
                On(EmcD);
                Assert.False(fpga.State);
                Assert.DoesNotContain(EmcD.Key, fpga.DependentLicenses);
            });
            var merged = new FpgaCapabilitiesProperty("Merged");
            var other = new FpgaCapabilitiesProperty("Other");
            other.SetLicense(FpgaLicensedFeatures.FF2_TDS_LoaderFPGAImage);
            Assert.True(merged.Update(other));
            Assert.False(merged.Update(other));
        }

        // J9: essential firmware grants its languages; an option code grants its own language.
        [Fact]
        public void UILocalization_LanguagesFollowTheLicenses()
        {
            With<UILocalization>(ui =>
            {
                On(EssFwB, Ab6);
                Assert.True(ui.State);
                Assert.Equal(new[] { "en-US", "ru-RU", "fr-FR", "zh-CN", "ko-KR", "ja-JP", "es-ES" }, UISupportedLanguages.Instance.SupportedCultureNames);
                Assert.Equal(new[] { "ar-SA" }, ((UISupportedLanguages)ValueOf(ui, Ab6)).SupportedCultureNames);
                Off(EssFwB);
                Assert.False(ui.State);
                Assert.Equal(new[] { "en-US" }, UISupportedLanguages.Instance.SupportedCultureNames);
            });
        }

        // Essential firmware counts from generation B; ABD is German, which falls back to English
        // while not licensed.
        [Fact]
        public void UILocalization_GenerationAAndUnlicensedLanguages()
        {
            With<UILocalization>(ui =>
            {
                On(EssFwA, Abd);
                Assert.False(ui.State);
                Assert.Equal("de-DE", ((UISupportedLanguages)ValueOf(ui, Abd)).GetCulture("de-DE").Name);
                Assert.Equal("en-US", UISupportedLanguages.Instance.GetCulture("de-DE").Name);
            });
        }

        // J9: R13 turns on the external reference at 10 MHz.
        [Fact]
        public void ExternalReference_R13GivesTenMHz()
        {
            With<ExternalReference>(reference =>
            {
                On(R13);
                Assert.True(reference.State);
                var value = (ExternalRefValue)reference.Property.ValueAsObject;
                Assert.Equal(10e6, value.MinFreq);
                Assert.Equal(10e6, value.MaxFreq);
                Off(R13);
                Assert.False(reference.State);
            });
        }

        // J9: on a listed model MPB bypasses bands 1 to 4 from 3.6 GHz (band 2 from 3.5 GHz) to 27 GHz.
        [Fact]
        public void PreSelectorBypass_ListedModelGivesBands()
        {
            With<PreSelectorBypass>(bypass =>
            {
                On(Mpb);
                Assert.True(bypass.State);
                var value = (PreselectorBypassHelper)bypass.Property.ValueAsObject;
                Assert.Equal(new double[] { 1, 4, 3.6e9, 27e9, 3.5e9, 27e9 },
                    new[] { value.LowestBypassBand, value.HighestBypassBand, value.LowestBypassFreq, value.HighestBypassFreq, value.LowestBypassFreqBand2, value.HighestBypassFreqBand2 });
            }, "N9020A");
        }

        // A PC install (PCSERNO) has the bands too; unlisted models such as N9099B have none.
        [Fact]
        public void PreSelectorBypass_PcHasBandsOtherModelsNone()
        {
            foreach (string model in new[] { "PCSERNO", TestHost.Model })
            {
                With<PreSelectorBypass>(bypass =>
                {
                    On(Mpb);
                    Assert.True(bypass.State);
                    Assert.Equal(model == "PCSERNO", ((PreselectorBypassHelper)bypass.Property.ValueAsObject).HasBypassBands);
                }, model);
            }
        }

        // FREQ_MASK_TRIG and REAL_TIME_ANALYSIS are special groups: the value is read per key.
        private static void AssertExportRestricted<T>(PhysicalLicenseBase unrestricted, PhysicalLicenseBase restricted) where T : ExportRestrictedLogicalLicense, new()
        {
            With<T>(license =>
            {
                On(unrestricted, restricted, Emc);
                Assert.Equal(true, ValueOf(license, restricted));
                Assert.Equal(false, ValueOf(license, unrestricted));
                Assert.Equal(false, ValueOf(license, Emc));
                Assert.False(license.ExportRestricted);
            });
        }

        // J9: FT2 is the export restricted frequency mask trigger, FT1 the unrestricted one.
        [Fact]
        public void FrequencyMaskTrigger_Ft2IsRestricted()
        {
            AssertExportRestricted<FrequencyMaskTrigger>(Ft1, Ft2);
        }

        // J9: RT2 is the export restricted real-time analysis, RT1 the unrestricted one.
        [Fact]
        public void RealTimeAnalysisHardware_Rt2IsRestricted()
        {
            AssertExportRestricted<RealTimeAnalysisHardware>(Rt1, Rt2);
        }

        // J9: on N9099B the 2 dB attenuator follows option FSA.
        [Fact]
        public void Atten2dBStep_FollowsFsa()
        {
            With<Atten2dBStep>(atten =>
            {
                On(Fsa);
                Assert.True(atten.State);
                Off(Fsa);
                Assert.False(atten.State);
            });
        }

        // Listed models have the 2 dB attenuator without any license.
        [Fact]
        public void Atten2dBStep_ListedModelsAlwaysHaveIt()
        {
            foreach (string model in new[] { "N9020A", "M90XA" })
            {
                With<Atten2dBStep>(atten => Assert.True(atten.State), model);
            }
        }

        // J9: DP2 turns on the digital processing hardware; B40 alone counts only inside the SA group.
        [Fact]
        public void DigitalProcessingHw_FollowsDp2()
        {
            With<DigitalProcessingHw>(dsp =>
            {
                On(B40);
                Assert.False(dsp.State);
                On(Dp2);
                Assert.True(dsp.State);
                Assert.Equal(0, dsp.Property.ValueAsObject);
                Off(Dp2);
                Assert.False(dsp.State);
            });
        }

        // J9: S40 counts only inside the SA special group, never as a plain option.
        [Fact]
        public void BaseBandIQAnalysisBW_OnlyThroughTheSaGroup()
        {
            With<BaseBandIQAnalysisBW>(iq =>
            {
                On(S40);
                Assert.False(iq.State || iq.FeatureEnablesLicense(S40.Feature));
                Assert.Equal(0, ValueOf(iq, S40));
                Assert.Equal("Sa[S40]", iq.Id);
            });
        }

        // J9: H1G or B1G counts only inside the SA special group, never as a plain option.
        [Fact]
        public void IF2Out_OnlyThroughTheSaGroup()
        {
            With<IF2Out>(if2 =>
            {
                On(H1g);
                Assert.False(if2.State || if2.FeatureEnablesLicense(H1g.Feature));
                Assert.Equal(0, ValueOf(if2, H1g));
                Assert.Equal("Sa[H1G|B1G]", if2.Id);
            });
        }
    }
}
