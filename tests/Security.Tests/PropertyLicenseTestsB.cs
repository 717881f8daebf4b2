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
            Cr3 = Lic("N9099B-CR3"), Crp = Lic("N9099B-CRP"), Tds = Lic("N9099B-TDS"),
            Emc = Lic("N6141A-1FP"), EmcD = Lic("N6141D-1FP"), EssFwB = Lic("N9060B-1FP"), EssFwA = Lic("N9060A-1FP"),
            Abd = Lic("N9099B-ABD"), R13 = Lic("N9099B-R13"), Mpb = Lic("N9099B-MPB"),
            Fsa = Lic("N9099B-FSA"), Dp2 = Lic("N9099B-DP2");

        // Options of the special license groups, as the application's predefined table holds them.
        private static readonly PhysicalLicenseBase Fs2 = Group(LicenseSpecialGroupEnum.HardwareSupportsMeasurement, "FS2"),
            Akz = Group(LicenseSpecialGroupEnum.BaseLicense, "AKZ"), H1gApp = Group(LicenseSpecialGroupEnum.UnsupportedApplication, "H1G"),
            Ft1 = Group(LicenseSpecialGroupEnum.FREQ_MASK_TRIG, "FT1"), Ft2 = Group(LicenseSpecialGroupEnum.FREQ_MASK_TRIG, "FT2"),
            Rt1 = Group(LicenseSpecialGroupEnum.REAL_TIME_ANALYSIS, "RT1"), Rt2 = Group(LicenseSpecialGroupEnum.REAL_TIME_ANALYSIS, "RT2");

        // The fixed options of an SA application of the Sa group.
        private static readonly PhysicalLicenseBase[] Sa = TestHost.AddPredefined(new[] { "B40", "S40", "H1G", "B1G" }.Select(option =>
            new PhysicalLicenseAppFixedOptIdentifier("N9096A-" + option, "9096", "N", "A", option, true, false, true, LicenseSpecialGroupEnum.Sa)).ToArray());

        private static readonly PhysicalLicenseBase SaB40 = Sa[0], SaS40 = Sa[1], SaH1g = Sa[2], SaB1g = Sa[3];

        private static readonly PhysicalLicenseBase[] All = { EdcOpt, Crw, Cr3, Crp, Tds, Emc, EmcD, EssFwB, EssFwA,
            Abd, R13, Mpb, Fsa, Dp2, Fs2, Akz, H1gApp, Ft1, Ft2, Rt1, Rt2, SaB40, SaS40, SaH1g, SaB1g };

        private static readonly XsaConfiguration Config = (XsaConfiguration)InstrumentServiceProvider.GetService<IxSAConfiguration>();

        private static PhysicalLicenseBase Lic(string feature)
        {
            return TestHost.AddFactory(f => f.Feature(feature), feature);
        }

        private static PhysicalLicenseBase Group(LicenseSpecialGroupEnum group, string option)
        {
            return TestHost.AddPredefinedOptions(group, option)[0];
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
        /// model back, disposes the license and turns the physical licenses off.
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
                license?.Dispose();
                Off(All.Where(physical => physical.IsActiveState).ToArray());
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

        // J9: the EDC value is the EDC flag plus the flags of the available prerequisites, the 1 GHz
        // output among them from the UnsupportedApplication group.
        [Fact]
        public void Edc_ValueFollowsItsPrerequisites()
        {
            With<ExternalDigitizerControl>(edc =>
            {
                On(EdcOpt, H1gApp);
                Assert.True(edc.State);
                Assert.Equal(Edc.ExternalIfOut1GHzBW | Edc.Edc, edc.LicensedFeatures);
                On(Crw);
                Assert.Equal(Edc.ExternalIfOut1GHzBW | Edc.ExternalIfOut | Edc.Edc, edc.LicensedFeatures);
                Off(H1gApp);
                Assert.True(edc.IsEdcLicensed && edc.IsAnyEdcSupportedIFOutLicensed);
                Assert.Equal(Edc.ExternalIfOut | Edc.Edc, edc.LicensedFeatures);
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

        // J9: FS2 of the HardwareSupportsMeasurement group gives the sweep image, TDS and the EMC
        // application (6141) the TDS loader; all three images are a conflict.
        [Fact]
        public void FpgaCapabilities_FlagsFollowTheirOptions()
        {
            With<FpgaCapabilities>(fpga =>
            {
                On(Fs2);
                Assert.True(fpga.State && fpga.FpgaSweepLicensed);
                On(Tds);
                Assert.Equal(FpgaLicensedFeatures.SweepFpgaImage | FpgaLicensedFeatures.FF2_TDS_LoaderFPGAImage, fpga.Property.ValueAsObject);
                Assert.False(fpga.FpgaTdsLicensed);
                On(Emc);
                Assert.True(fpga.FpgaTdsLicensed && fpga.FpgaLicenseConflict);
                Off(Fs2);
                Assert.False(fpga.FpgaSweepLicensed || fpga.FpgaLicenseConflict);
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

        // J9: an option of the BaseLicense group grants its own language, essential firmware its
        // languages.
        [Fact]
        public void UILocalization_LanguagesFollowTheLicenses()
        {
            With<UILocalization>(ui =>
            {
                On(Akz);
                Assert.True(ui.State);
                Assert.Equal(new[] { "en-US", "pt-BR" }, UISupportedLanguages.Instance.SupportedCultureNames);
                On(EssFwB);
                Assert.Equal(new[] { "en-US", "ru-RU", "fr-FR", "zh-CN", "ko-KR", "ja-JP", "es-ES", "pt-BR" }, UISupportedLanguages.Instance.SupportedCultureNames);
                Off(Akz);
                Assert.True(ui.State);
                Assert.Equal(new[] { "en-US", "ru-RU", "fr-FR", "zh-CN", "ko-KR", "ja-JP", "es-ES" }, UISupportedLanguages.Instance.SupportedCultureNames);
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

        // The license follows the unrestricted and restricted options of its group; it is export
        // restricted while a restricted option is available.
        private static void AssertExportRestricted<T>(PhysicalLicenseBase unrestricted, PhysicalLicenseBase restricted) where T : ExportRestrictedLogicalLicense, new()
        {
            With<T>(license =>
            {
                On(unrestricted);
                Assert.True(license.State);
                Assert.False(license.ExportRestricted);
                On(restricted);
                Assert.True(license.ExportRestricted);
                Off(unrestricted);
                Assert.True(license.State && license.ExportRestricted);
            });
        }

        // J9: FrequencyMaskTrigger, FT1 unrestricted and FT2 restricted.
        [Fact]
        public void FrequencyMaskTrigger_FollowsItsGroupOptions()
        {
            AssertExportRestricted<FrequencyMaskTrigger>(Ft1, Ft2);
        }

        // J9: RealTimeAnalysisHardware, RT1 unrestricted and RT2 restricted.
        [Fact]
        public void RealTimeAnalysisHardware_FollowsItsGroupOptions()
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

        // J9: DP2 or the B40 option of the Sa group turns on the digital processing hardware;
        // another option of the group does not.
        [Fact]
        public void DigitalProcessingHw_FollowsDp2AndSaB40()
        {
            With<DigitalProcessingHw>(dsp =>
            {
                On(SaS40);
                Assert.False(dsp.State);
                On(SaB40);
                Assert.True(dsp.State);
                On(Dp2);
                Off(SaB40);
                Assert.True(dsp.State);
                Off(Dp2);
                Assert.False(dsp.State);
            });
        }

        // J9: the S40 option of the Sa group turns on the baseband IQ analysis bandwidth.
        [Fact]
        public void BaseBandIQAnalysisBW_FollowsSaS40()
        {
            With<BaseBandIQAnalysisBW>(iq =>
            {
                On(SaB40);
                Assert.False(iq.State);
                On(SaS40);
                Assert.True(iq.State);
                Assert.Equal(SaS40.Feature, iq.Id);
                Off(SaS40);
                Assert.False(iq.State);
            });
        }

        // J9: the H1G or B1G option of the Sa group turns on IF2 out.
        [Fact]
        public void IF2Out_FollowsSaH1gAndB1g()
        {
            With<IF2Out>(if2 =>
            {
                On(SaH1g);
                Assert.True(if2.State);
                On(SaB1g);
                Off(SaH1g);
                Assert.True(if2.State);
                Off(SaB1g);
                Assert.False(if2.State);
            });
        }
    }
}
