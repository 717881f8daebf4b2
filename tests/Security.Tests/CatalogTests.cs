using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.SA.InstInterfaces;
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenses;
using Agilent.SA.Utils;
using Keysight.SA.InstConfInterfaces;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Physical license catalogs (J2) and enhancement levels (J3). The test class is itself a
    /// catalog type, so its tests reach the protected Add* helpers; the instances xunit makes stay
    /// empty.
    /// </summary>
    public class CatalogTests : PhysicalLicenseFactoryBase
    {
        private static readonly PhysicalLicenseOS OtherOS =
            PhysicalLicenseEnumUtil.CurrentOS == PhysicalLicenseOS.Windows ? PhysicalLicenseOS.Linux : PhysicalLicenseOS.Windows;
        private static Action<CatalogTests> _populate;

        static CatalogTests()
        {
            // The host stand-ins first, so the factories cache model N9099B.
            Assert.NotNull(TestHost.Handler);
        }

        protected override void PopulateLicenseList()
        {
            if (_populate != null)
            {
                _populate(this);
            }
        }

        /// <summary>
        /// A catalog filled by populate, built with the predefined filter as given (then put back).
        /// </summary>
        private static CatalogTests Catalog(Action<CatalogTests> populate, bool filter = false)
        {
            bool wasEnabled = PredefinedFilterEnabled;
            _populate = populate;
            PredefinedFilterEnabled = filter;
            try
            {
                return new CatalogTests();
            }
            finally
            {
                _populate = null;
                PredefinedFilterEnabled = wasEnabled;
            }
        }

        private static string[] Features(CatalogTests catalog, string start = "")
        {
            return catalog.LicenseList.Select(i => i.Feature)
                .Where(f => f.StartsWith(start, StringComparison.Ordinal)).OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }

        private static IPhysicalLicenseCreationInfo Entry(CatalogTests catalog, string feature)
        {
            return catalog.LicenseList.Single(i => i.Feature == feature);
        }

        private static PhysicalLicenseBundleEntryInfo[] Bundled(params string[] features)
        {
            return features.Select(f => new PhysicalLicenseBundleEntryInfo(f)).ToArray();
        }

        private static int Level(IPhysicalLicenseCreationInfo info, string version)
        {
            return info.EnhancementLevel.GetLevel(PhysicalLicenseVersion.VersionStringToDate(version));
        }

        // J2: an application's catalog, handed to the license handler, becomes its licenses.
        [Fact]
        public void Catalog_HandedToHandler_BecomesLicenses()
        {
            CatalogTests catalog = Catalog(c =>
            {
                c.AddFeature("N9071A-Z1", Version_1_000, "Z1 measurements");
                c.AddFeatureWithOptionCombos("N9071A-Z2", "Z2 measurements", Version_1_000, EnablesUiType.Full);
                c.AddBundle("N9071A-Z3", Version_1_000, "Z bundle", Bundled("N9071A-Z1"));
                c.AddFeature(new MultiPackPhysicalLicenseCreationInfo("N9071A-Z4", Version_1_000, "Z4 pack", 4));
            });
            TestHost.Handler.AddFactory(catalog);

            Assert.Equal(new[] { "N9071A-BETA", "N9071A-TRL", "N9071A-Z1", "N9071A-Z2", "N9071A-Z2FP", "N9071A-Z2TP", "N9071A-Z3", "N9071A-Z4" },
                Features(catalog));
            foreach (IPhysicalLicenseCreationInfo info in catalog.LicenseList)
            {
                IPhysicalLicenseInfo license = TestHost.Handler.GetPhysicalLicenseInfo(info.Key);
                Assert.Equal(info.Description, license.Description);
                Assert.Equal(info.EnablesUI, license.EnablesUI);
                Assert.Equal(info.IsLicenseBundle, license.IsLicenseBundle);
            }
            Assert.Equal(EnablesUiType.SpecialLicenseCase, Entry(catalog, "N9071A-BETA").EnablesUI);
        }

        [Fact]
        public void ModelBasedHelpers_AddOneEntryPerModelPrefix()
        {
            var config = (XsaConfiguration)InstrumentServiceProvider.GetService<IxSAConfiguration>();
            string model = config.ModelNumber;
            config.ModelNumber = "N9040B"; // a UXA: application prefixes U and N
            CatalogTests catalog;
            try
            {
                catalog = Catalog(c =>
                {
                    c.AddModelBasedFeature("9072A-Z1", "Z1", Version_1_000, EnablesUiType.None);
                    c.AddModelBasedFeatureWithOptionCombos("9072B-Z2", "Z2", Version_1_000, EnablesUiType.None);
                    c.AddModelBasedBundledFeature(new[] { new PhysicalLicenseBundleEntryInfo("9072A-Z1"),
                        new PhysicalLicenseBundleEntryInfo("N9040B-Z9", isHwFeature: true) }, "9072C-Z5", Version_1_000, "Z5");
                    c.AddModelBasedMulitTierFeatureWithOptionCombos("9073", "Z6", "Z6", Version_1_000, null);
                    c.AddModelBasedEosVersionFeatureWithOptionCombos("9074", "Z7", null);
                    c.AddModelBasedEosVersTierFeatWithOptCombos("9075", "Z8", "2", null);
                });
            }
            finally
            {
                config.ModelNumber = model;
            }

            string[] numbers = Features(catalog, "N").Select(f => f.Substring(1)).ToArray();
            Assert.Equal(numbers, Features(catalog, "U").Select(f => f.Substring(1)));
            // Per prefix: 1 feature, 5 option combos (3 options, trial, beta), 1 bundle, 5 combos
            // for each of 3 tiers, and 5 for each of D and E with and without HW access code EM.
            Assert.Equal(1 + 5 + 1 + 3 * 5 + 2 * (2 * 2 * 5), numbers.Length);
            Assert.Subset(new HashSet<string>(numbers), new HashSet<string> { "9072A-Z1", "9072B-TRL", "9072B-Z2TP", "9073C-Z6FP",
                "9073A-BETA", "9074D-1", "9074EM0E-1FP", "90752D-TRL", "9075EM2E-1TP" });
            Assert.Equal(VersionWildcard, Entry(catalog, "U9074EM0D-1").Version);
            var bundle = (PhysicalLicenseBundleCreateInfo)Entry(catalog, "U9072C-Z5");
            Assert.Equal(new[] { "N9040B-Z9", "U9072A-Z1" }, bundle.BundledLicenses.Keys.Select(e => e.Feature));
        }

        [Fact]
        public void OptionCombos_AddOneTrialAndOneBetaEntryPerBase()
        {
            CatalogTests catalog = Catalog(c =>
            {
                c.AddFeatureWithOptionCombos("N9076A-Z1", "Z1", Version_1_000, trialLevel: new EnhancementVersionToLevelTable("Z1", 3), defaultTrialBetaLevel: 4);
                c.AddFeatureWithOptionCombos("N9076A-Z2", "Z2", Version_1_000, trialLevel: new EnhancementVersionToLevelTable("Z2", 5));
                c.AddFeature("N9077A-TRL", Version_1_000, "Own trial");
                c.AddFeatureWithOptionCombos("N9077A-Z1", "Z1", Version_1_000);
                c.AddFeatureWithOptionCombos("N9078A", "No option", Version_1_000);
            });

            Assert.Equal(new[] { "N9076A-BETA", "N9076A-TRL", "N9076A-Z1", "N9076A-Z1FP", "N9076A-Z1TP", "N9076A-Z2", "N9076A-Z2FP", "N9076A-Z2TP" },
                Features(catalog, "N9076A"));
            // The first caller for a base sets the trial and beta entries.
            Assert.Equal("Z1 (Trial)", Entry(catalog, "N9076A-TRL").Description);
            Assert.Equal(3, Level(Entry(catalog, "N9076A-TRL"), "1.000"));
            Assert.Equal(4, Level(Entry(catalog, "N9076A-BETA"), "1.000"));
            // A -TRL entry added by AddFeature counts for its base.
            Assert.Equal(new[] { "N9077A-BETA", "N9077A-TRL", "N9077A-Z1", "N9077A-Z1FP", "N9077A-Z1TP" }, Features(catalog, "N9077A"));
            Assert.Equal("Own trial", Entry(catalog, "N9077A-TRL").Description);
            // A feature without an option has no base, so no trial or beta entries.
            Assert.Equal(new[] { "N9078A", "N9078AFP", "N9078ATP" }, Features(catalog, "N9078A"));
            Assert.Equal(8 + 5 + 3, catalog.LicenseList.Length);
        }

        [Fact]
        public void FeaturesNotAvailableOnThisOS_AreDropped()
        {
            CatalogTests catalog = Catalog(c =>
            {
                c.AddFeature("N9080A-Z1", Version_1_000, "Z1", EnablesUiType.None, OtherOS);
                c.AddFeature("N9080A-Z2", Version_1_000, "Z2", EnablesUiType.None, PhysicalLicenseEnumUtil.CurrentOS);
                c.AddModelBasedFeature("9080A-Z3", "Z3", Version_1_000, EnablesUiType.None, OtherOS);
                c.AddFeatureWithOptionCombos("N9080A-Z4", "Z4", Version_1_000, EnablesUiType.None, OtherOS);
                c.AddModelBasedFeatureWithOptionCombos("9080A-Z5", "Z5", Version_1_000, EnablesUiType.None, OtherOS);
                c.AddCommonGpVsaFeaturesWithBaseCombos("89601X", "Z6", "Z6", Version_1_000, EnablesUiType.None, OtherOS);
                c.AddBundle("N9080A-Z7", Version_1_000, "Z7", new[] { new PhysicalLicenseBundleEntryInfo("N9080A-Z1", requiredOS: OtherOS),
                    new PhysicalLicenseBundleEntryInfo("N9080A-Z2") });
                c.m_createInfoList.Add(new PhysicalLicenseCreationInfo("N9080A-Z8", Version_1_000, "Z8", EnablesUiType.None, OtherOS));
            });

            Assert.Equal(new[] { "N9080A-Z2", "N9080A-Z7", "N9080A-Z8" }, Features(catalog));
            Assert.Equal(new[] { "N9080A-Z2" }, ((PhysicalLicenseBundleCreateInfo)Entry(catalog, "N9080A-Z7")).BundledLicenses.Keys.Select(e => e.Feature));
            // An entry put in the list past the helpers is still not reported.
            Assert.True(catalog.LicenseListContainsFeature("N9080A-Z2"));
            Assert.False(catalog.LicenseListContainsFeature("N9080A-Z8"));
        }

        [Fact]
        public void PredefinedFilter_DropsUnknownFeaturesWhileEnabled()
        {
            FeatureToFeatureData.Instance.FindFeature("N9081A-Z1"); // now a known feature
            Action<CatalogTests> populate = c =>
            {
                c.AddFeatureWithOptionCombos("N9081A-Z1", "Z1", Version_1_000);
                c.AddBundle("N9081A-Z2", Version_1_000, "Z2", Bundled("N9081A-Z1"));
                c.AddBundleWithStdOpts("N9081B-Z3", Version_1_000, "Z3", Bundled("N9081A-Z1"));
                c.AddFeature("N9081A-Z4", Version_1_000, "Z4");
            };

            Assert.Equal(new[] { "N9081A-Z1", "N9081A-Z4" }, Features(Catalog(populate, filter: true)));
            Assert.Equal(12, Catalog(populate, filter: false).LicenseList.Length);
        }

        [Fact]
        public void Bundles_AreAddedOnlyWithSomethingToBundle()
        {
            CatalogTests catalog = Catalog(c =>
            {
                c.AddBundle("N9082A-Z1", Version_1_000, "Empty", new PhysicalLicenseBundleEntryInfo[0]);
                c.AddBundle("N9082A-Z2", Version_1_000, "None", null);
                c.AddBundle("N9082A-Z3", Version_1_000, "Always", new PhysicalLicenseBundleEntryInfo[0], alwaysAdd: true);
                c.AddBundleWithStdOpts("N9082B-Z4", Version_1_000, "Empty", new PhysicalLicenseBundleEntryInfo[0]);
                c.AddBundleWithStdOpts("N9082C-Z5", Version_1_000, "Z5", Bundled("N9082A-Z9"));
                c.AddBundleWithStdOpts("N9082C-Z6", Version_1_000, "Z6", Bundled("N9082A-Z8"));
                c.AddModelImplicitBundle(new PhysicalLicenseBundleEntryInfo[0]);
                c.AddModelImplicitBundle(Bundled("N9082A-Z7"));
            });

            Assert.Equal(new[] { "N9082A-Z3", "N9082C-BETA", "N9082C-TRL", "N9082C-Z5", "N9082C-Z5FP", "N9082C-Z5TP", "N9082C-Z6", "N9082C-Z6FP", "N9082C-Z6TP", TestHost.Model },
                Features(catalog));
            // One trial bundle per base, holding what every bundle of that base holds.
            var trial = (PhysicalLicenseBundleCreateInfo)Entry(catalog, "N9082C-TRL");
            Assert.Equal("Z5 (Trial)", trial.Description);
            Assert.Equal(new[] { "N9082A-Z8", "N9082A-Z9" }, trial.BundledLicenses.Keys.Select(e => e.Feature));
            Assert.Equal(2, ((PhysicalLicenseBundleCreateInfo)Entry(catalog, "N9082C-BETA")).BundledLicenses.Count);
            Assert.True(Entry(catalog, TestHost.Model).IsModelBasedBundle);
        }

        [Fact]
        public void CommonGpVsaFeatures_AreAddedOncePerProcess()
        {
            Action<CatalogTests> populate = c =>
            {
                c.AddCommonGpVsaFeatures();
                c.AddCommonGpVsaFeaturesWithBaseCombos(Vsa89601XLicenses.Vsa89601XBase, "Z1", "VSA Z1", Version_1_000, EnablesUiType.Full);
            };
            CatalogTests first = Catalog(populate);
            CatalogTests second = Catalog(populate);

            string[] combos = { "89601X-Z1", "89601XFP-Z1", "89601XTP-Z1" };
            string[] common = Vsa89601XLicenses.Vsa89601XFeatures.Where(f => f.IsBaseOption).Select(f => f.Feature).ToArray();
            Assert.Equal(common.Concat(combos).OrderBy(f => f, StringComparer.Ordinal), Features(first));
            Assert.Equal(combos, Features(second));
            Assert.Equal("VSA Z1 (Transportable)", Entry(second, "89601XTP-Z1").Description);
        }

        // J3: a dated license version earns the levels of the firmware released by that date.
        [Fact]
        public void DatedLicenseVersion_EarnsLevelsReleasedByItsDate()
        {
            var info = new EnhancementInfo("Z enhancement", new[]
            {
                new EnhancementLevelEntry("A", "Z1", 1, new FwRev("A.91.00", new DateTime(2024, 1, 15))),
                new EnhancementLevelEntry("A", "Z1", 2, new FwRev("A.92.00", new DateTime(2025, 1, 15))),
            });
            TestHost.Handler.AddFactory(Catalog(c =>
            {
                foreach (string version in new[] { "2023.1201", "2024.0601", "2025.0601" })
                {
                    c.AddFeature("N9083A-Z1", version, "Z1", info.GetLevel("A", "Z1"));
                }
            }));

            Assert.Equal(new[] { 0, 1, 2 }, new[] { "2023.1201", "2024.0601", "2025.0601" }
                .Select(v => TestHost.Handler.GetPhysicalLicenseInfo(new PhysicalLicenseKey("N9083A-Z1", v)).EnhancementLevel));
        }

        [Fact]
        public void DefaultLevels_OfEnhancementInfo()
        {
            var release = new FwRev("A.93.00", new DateTime(2025, 3, 1));
            var info = new EnhancementInfo("Z enhancement", new[]
            {
                new EnhancementLevelEntry("A", "Z1", 1),
                new EnhancementLevelEntry("A", "Z1", 2, release),
                new EnhancementLevelEntry("A", "Z1", 2, FwRev.MXA1), // a second level 2 is ignored
                new EnhancementLevelEntry("B", 3, release),
            });
            EnhancementVersionToLevelTable table = info.GetLevel("A", "Z1");

            Assert.Equal(1, table.GetLevel(new DateTime(2025, 2, 28)));
            Assert.Equal(2, table.GetLevel(release.ReleaseDate));
            Assert.Equal(2, table.GetLevel(DateTime.MinValue)); // an undated version
            Assert.Equal(0, info.GetLevel("A", "Z9").GetLevel(DateTime.MinValue));
            Assert.Equal(new[] { "A-Z1" }, info.EnhancementFeatures.Select(e => e.FeatureId.ToString()));

            // The catalog takes the levels of each generation and enhancement feature.
            CatalogTests catalog = Catalog(c =>
            {
                c.AddEnhancementFeatures("9084", info);
                c.AddModelBasedMulitTierFeatureWithOptionCombos("9085", "Z2", "Z2", Version_1_000, info);
            });
            Assert.Equal(1, Level(Entry(catalog, "N9084A-Z1FP"), "2025.0228"));
            Assert.Equal("Z enhancement", Entry(catalog, "N9084A-Z1").Description);
            Assert.Equal(int.MaxValue, Level(Entry(catalog, "N9084A-TRL"), "2025.0228"));
            Assert.Equal(3, Level(Entry(catalog, "N9085B-Z2TP"), "2025.0301"));
            Assert.Equal(2, Level(Entry(catalog, "N9085A-TRL"), "1.000"));
        }

        [Fact]
        public void TrialAndBetaLevels_AreHeldToTheRunningFirmware()
        {
            string running = XsaConfigUtil.AppSettings[FwRev.SystemFwRevSetting];
            XsaConfigUtil.AppSettings[FwRev.SystemFwRevSetting] = "A.94.50";
            try
            {
                var info = new EnhancementInfo("Z enhancement", new[]
                {
                    new EnhancementLevelEntry("A", "Z1", 1, new FwRev("A.94.00", new DateTime(2024, 1, 15))),
                    new EnhancementLevelEntry("A", "Z1", 2, new FwRev("A.95.00"), new FwRev("A.94.20")),
                    new EnhancementLevelEntry("A", "Z1", 3, new FwRev("A.96.00")),
                    new EnhancementLevelEntry("A", "Z2", 3, new FwRev("A.97.00"), new FwRev("A.94.10")),
                    new EnhancementLevelEntry("B", "Z1", 1, null, new FwRev("A.98.00")),
                });
                EnhancementVersionToLevelTable trial = info.GetTrialLevel("A"), beta = info.GetBetaLevel("A");

                Assert.Equal(3, info.GetLevel("A", "Z1").GetLevel(DateTime.MinValue));
                Assert.Equal(1, trial.GetLevel(DateTime.MinValue));
                Assert.Equal(0, trial.GetLevel(new DateTime(2024, 1, 1)));
                // Beta licenses earn a level from its beta revision; of a level that two features
                // share, the earliest revisions count.
                Assert.Equal(3, beta.GetLevel(DateTime.MinValue));
                Assert.Equal(0, info.GetBetaLevel("B").GetLevel(DateTime.MinValue));
                Assert.Equal(new[] { 1, 3, 3 }, new[] { info.MaxTrialLevel, info.MaxBetaLevel, info.MaxLevel });
                Assert.Equal(1, info.GetTrialLevel("Q").GetLevel(DateTime.MinValue));

                XsaConfigUtil.AppSettings[FwRev.SystemFwRevSetting] = "A.96.00";
                Assert.Equal(3, trial.GetLevel(DateTime.MinValue));
            }
            finally
            {
                XsaConfigUtil.AppSettings[FwRev.SystemFwRevSetting] = running;
            }
        }
    }
}
