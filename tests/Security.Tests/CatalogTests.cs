/*
 * Tests how a physical license catalog turns Add* helper calls into its LicenseList, and how
 * enhancement tables map dated license versions to levels. Catalog stores a populate callback in
 * the static _populate, sets PredefinedFilterEnabled, then builds a CatalogTests; the tests rely
 * on construction calling PopulateLicenseList, which runs that callback on the new instance.
 * Catalog clears the callback and restores the flag afterwards, so later instances start empty.
 * Tests that change shared state (the model number, the SystemFwRev setting) save the old value
 * and put it back in a finally block. Features, Entry, Bundled and Level are small readers over
 * LicenseList and the level tables.
 */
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
        /// <summary>
        /// The OS this process is not running on: Linux when the current OS is Windows, otherwise
        /// Windows, so entries that require it are ones the catalog must drop.
        /// </summary>
        private static readonly PhysicalLicenseOS OtherOS =
            PhysicalLicenseEnumUtil.CurrentOS == PhysicalLicenseOS.Windows ? PhysicalLicenseOS.Linux : PhysicalLicenseOS.Windows;
        /// <summary>
        /// Static because it must be set before construction and read during it; it is null except
        /// inside a Catalog call.
        /// </summary>
        private static Action<CatalogTests> _populate;

        /// <summary>
        /// A failed Assert here throws from the static constructor, so the type fails to initialize
        /// and no test in the class can run.
        /// </summary>
        static CatalogTests()
        {
            // The host stand-ins first, so the factories cache model N9099B.
            Assert.NotNull(TestHost.Handler);
        }

        /// <summary>
        /// With no callback set, the catalog stays empty; this covers the instances xunit creates
        /// to run each test.
        /// </summary>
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
            // Saved so the static filter flag, which later catalogs also read, is restored
            // whatever filter this call uses.
            bool wasEnabled = PredefinedFilterEnabled;
            _populate = populate;
            PredefinedFilterEnabled = filter;
            try
            {
                // The populate callback runs on this new instance during construction.
                return new CatalogTests();
            }
            finally
            {
                // In finally so a throwing populate callback still leaves neither the callback nor
                // the changed flag behind for later tests.
                _populate = null;
                PredefinedFilterEnabled = wasEnabled;
            }
        }

        /// <summary>
        /// Feature names that start with start, in ordinal order; the empty default matches every
        /// name. Ordinal order puts "-BETA" before "-TRL", and "-Z2" before "-Z2FP".
        /// </summary>
        private static string[] Features(CatalogTests catalog, string start = "")
        {
            return catalog.LicenseList.Select(i => i.Feature)
                .Where(f => f.StartsWith(start, StringComparison.Ordinal)).OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }

        /// <summary>
        /// Single throws when the feature is missing or appears twice, so each lookup also checks
        /// that exactly one entry exists.
        /// </summary>
        private static IPhysicalLicenseCreationInfo Entry(CatalogTests catalog, string feature)
        {
            return catalog.LicenseList.Single(i => i.Feature == feature);
        }

        /// <summary>
        /// One bundle member per feature name, with the constructor's default arguments.
        /// </summary>
        private static PhysicalLicenseBundleEntryInfo[] Bundled(params string[] features)
        {
            return features.Select(f => new PhysicalLicenseBundleEntryInfo(f)).ToArray();
        }

        /// <summary>
        /// Turns a version string into a date with VersionStringToDate and reads the entry's level
        /// for that date.
        /// </summary>
        private static int Level(IPhysicalLicenseCreationInfo info, string version)
        {
            return info.EnhancementLevel.GetLevel(PhysicalLicenseVersion.VersionStringToDate(version));
        }

        // J2: an application's catalog, handed to the license handler, becomes its licenses.
        [Fact]
        public void Catalog_HandedToHandler_BecomesLicenses()
        {
            // One entry from each kind of helper: plain feature, option combos, bundle and
            // multi-pack.
            CatalogTests catalog = Catalog(c =>
            {
                c.AddFeature("N9181A-Z1", Version_1_000, "Z1 measurements");
                c.AddFeatureWithOptionCombos("N9181A-Z2", "Z2 measurements", Version_1_000, EnablesUiType.Full);
                c.AddBundle("N9181A-Z3", Version_1_000, "Z bundle", Bundled("N9181A-Z1"));
                c.AddFeature(new MultiPackPhysicalLicenseCreationInfo("N9181A-Z4", Version_1_000, "Z4 pack", 4));
            });
            // Registers the catalog so the handler can answer lookups by key below.
            TestHost.Handler.AddFactory(catalog);

            // Eight names: Z2 brings Z2FP and Z2TP, and its base N9181A gains one TRL and one BETA
            // entry.
            Assert.Equal(new[] { "N9181A-BETA", "N9181A-TRL", "N9181A-Z1", "N9181A-Z2", "N9181A-Z2FP", "N9181A-Z2TP", "N9181A-Z3", "N9181A-Z4" },
                Features(catalog));
            foreach (IPhysicalLicenseCreationInfo info in catalog.LicenseList)
            {
                // Every catalog entry must come back from the handler with the same description,
                // UI type and bundle flag.
                IPhysicalLicenseInfo license = TestHost.Handler.GetPhysicalLicenseInfo(info.Key);
                Assert.Equal(info.Description, license.Description);
                Assert.Equal(info.EnablesUI, license.EnablesUI);
                Assert.Equal(info.IsLicenseBundle, license.IsLicenseBundle);
            }
            // The generated beta entry is marked as a special case rather than taking Z2's Full.
            Assert.Equal(EnablesUiType.SpecialLicenseCase, Entry(catalog, "N9181A-BETA").EnablesUI);
        }

        [Fact]
        public void ModelBasedHelpers_AddOneEntryPerModelPrefix()
        {
            // The cast gives access to the settable ModelNumber; the original is restored in
            // finally because the configuration is shared.
            var config = (XsaConfiguration)InstrumentServiceProvider.GetService<IxSAConfiguration>();
            string model = config.ModelNumber;
            config.ModelNumber = "N9040B"; // a UXA: application prefixes U and N
            CatalogTests catalog;
            try
            {
                catalog = Catalog(c =>
                {
                    c.AddModelBasedFeature("9182A-Z1", "Z1", Version_1_000, EnablesUiType.None);
                    c.AddModelBasedFeatureWithOptionCombos("9182B-Z2", "Z2", Version_1_000, EnablesUiType.None);
                    c.AddModelBasedBundledFeature(new[] { new PhysicalLicenseBundleEntryInfo("9182A-Z1"),
                        new PhysicalLicenseBundleEntryInfo("N9040B-Z9", isHwFeature: true) }, "9182C-Z5", Version_1_000, "Z5");
                    c.AddModelBasedMulitTierFeatureWithOptionCombos("9183", "Z6", "Z6", Version_1_000, null);
                    c.AddModelBasedEosVersionFeatureWithOptionCombos("9184", "Z7", null);
                    c.AddModelBasedEosVersTierFeatWithOptCombos("9185", "Z8", "2", null);
                });
            }
            finally
            {
                config.ModelNumber = model;
            }

            // The N names with the prefix dropped must match the U names the same way, so each
            // helper added the same entries under both prefixes.
            string[] numbers = Features(catalog, "N").Select(f => f.Substring(1)).ToArray();
            Assert.Equal(numbers, Features(catalog, "U").Select(f => f.Substring(1)));
            // Per prefix: 1 feature, 5 option combos (3 options, trial, beta), 1 bundle, 5 combos
            // for each of 3 tiers, and 5 for each of D and E with and without HW access code EM.
            Assert.Equal(1 + 5 + 1 + 3 * 5 + 2 * (2 * 2 * 5), numbers.Length);
            // Samples of the expected name forms: a tier letter after the number for multi-tier
            // features, D and E generation names with option 1, and "EM" plus the level argument
            // for the access-code variants ("9185EM2E-1TP" from "2").
            Assert.Subset(new HashSet<string>(numbers), new HashSet<string> { "9182A-Z1", "9182B-TRL", "9182B-Z2TP", "9183C-Z6FP",
                "9183A-BETA", "9184D-1", "9184EM0E-1FP", "91852D-TRL", "9185EM2E-1TP" });
            // The end-of-support generation entries carry the wildcard version instead of a fixed
            // one.
            Assert.Equal(VersionWildcard, Entry(catalog, "U9184EM0D-1").Version);
            var bundle = (PhysicalLicenseBundleCreateInfo)Entry(catalog, "U9182C-Z5");
            // The hardware member keeps its own name, while 9182A-Z1 takes the U prefix of the
            // bundle it belongs to.
            Assert.Equal(new[] { "N9040B-Z9", "U9182A-Z1" }, bundle.BundledLicenses.Keys.Select(e => e.Feature));
        }

        [Fact]
        public void OptionCombos_AddOneTrialAndOneBetaEntryPerBase()
        {
            CatalogTests catalog = Catalog(c =>
            {
                // Z1 is first for base N9186A, so its trial table (level 3) and default beta level
                // 4 are the ones expected below; Z2's table of 5 is not.
                c.AddFeatureWithOptionCombos("N9186A-Z1", "Z1", Version_1_000, trialLevel: new EnhancementVersionToLevelTable("Z1", 3), defaultTrialBetaLevel: 4);
                c.AddFeatureWithOptionCombos("N9186A-Z2", "Z2", Version_1_000, trialLevel: new EnhancementVersionToLevelTable("Z2", 5));
                c.AddFeature("N9187A-TRL", Version_1_000, "Own trial");
                c.AddFeatureWithOptionCombos("N9187A-Z1", "Z1", Version_1_000);
                c.AddFeatureWithOptionCombos("N9188A", "No option", Version_1_000);
            });

            Assert.Equal(new[] { "N9186A-BETA", "N9186A-TRL", "N9186A-Z1", "N9186A-Z1FP", "N9186A-Z1TP", "N9186A-Z2", "N9186A-Z2FP", "N9186A-Z2TP" },
                Features(catalog, "N9186A"));
            // The first caller for a base sets the trial and beta entries.
            Assert.Equal("Z1 (Trial)", Entry(catalog, "N9186A-TRL").Description);
            // The trial level comes from Z1's table, not from Z2's level 5.
            Assert.Equal(3, Level(Entry(catalog, "N9186A-TRL"), "1.000"));
            Assert.Equal(4, Level(Entry(catalog, "N9186A-BETA"), "1.000"));
            // A -TRL entry added by AddFeature counts for its base.
            Assert.Equal(new[] { "N9187A-BETA", "N9187A-TRL", "N9187A-Z1", "N9187A-Z1FP", "N9187A-Z1TP" }, Features(catalog, "N9187A"));
            // The AddFeature entry keeps its own description; no second TRL is generated for
            // N9187A.
            Assert.Equal("Own trial", Entry(catalog, "N9187A-TRL").Description);
            // A feature without an option has no base, so no trial or beta entries.
            Assert.Equal(new[] { "N9188A", "N9188AFP", "N9188ATP" }, Features(catalog, "N9188A"));
            // 16 in total: 8 under N9186A, 5 under N9187A and 3 under N9188A.
            Assert.Equal(8 + 5 + 3, catalog.LicenseList.Length);
        }

        [Fact]
        public void FeaturesNotAvailableOnThisOS_AreDropped()
        {
            CatalogTests catalog = Catalog(c =>
            {
                // Each helper below gets OtherOS on at least one entry, so each path that filters
                // by OS is exercised.
                c.AddFeature("N9190A-Z1", Version_1_000, "Z1", EnablesUiType.None, OtherOS);
                c.AddFeature("N9190A-Z2", Version_1_000, "Z2", EnablesUiType.None, PhysicalLicenseEnumUtil.CurrentOS);
                c.AddModelBasedFeature("9190A-Z3", "Z3", Version_1_000, EnablesUiType.None, OtherOS);
                c.AddFeatureWithOptionCombos("N9190A-Z4", "Z4", Version_1_000, EnablesUiType.None, OtherOS);
                c.AddModelBasedFeatureWithOptionCombos("9190A-Z5", "Z5", Version_1_000, EnablesUiType.None, OtherOS);
                c.AddCommonGpVsaFeaturesWithBaseCombos("89601X", "Z6", "Z6", Version_1_000, EnablesUiType.None, OtherOS);
                c.AddBundle("N9190A-Z7", Version_1_000, "Z7", new[] { new PhysicalLicenseBundleEntryInfo("N9190A-Z1", requiredOS: OtherOS),
                    new PhysicalLicenseBundleEntryInfo("N9190A-Z2") });
                // Added straight to the list, bypassing the helpers and their OS check.
                c.m_createInfoList.Add(new PhysicalLicenseCreationInfo("N9190A-Z8", Version_1_000, "Z8", EnablesUiType.None, OtherOS));
            });

            // Z1, Z3, Z4, Z5 and Z6 are dropped, Z7 stays because one member is usable, and Z8
            // stays in LicenseList because no helper saw it.
            Assert.Equal(new[] { "N9190A-Z2", "N9190A-Z7", "N9190A-Z8" }, Features(catalog));
            // The bundle keeps only the member that this OS supports.
            Assert.Equal(new[] { "N9190A-Z2" }, ((PhysicalLicenseBundleCreateInfo)Entry(catalog, "N9190A-Z7")).BundledLicenses.Keys.Select(e => e.Feature));
            // An entry put in the list past the helpers is still not reported.
            Assert.True(catalog.LicenseListContainsFeature("N9190A-Z2"));
            // Z8 is in LicenseList, yet the containment check reports it absent.
            Assert.False(catalog.LicenseListContainsFeature("N9190A-Z8"));
        }

        [Fact]
        public void PredefinedFilter_DropsUnknownFeaturesWhileEnabled()
        {
            // Done before any catalog is built, so the filtered build treats Z1 as known.
            FeatureToFeatureData.Instance.FindFeature("N9191A-Z1"); // now a known feature
            Action<CatalogTests> populate = c =>
            {
                c.AddFeatureWithOptionCombos("N9191A-Z1", "Z1", Version_1_000);
                c.AddBundle("N9191A-Z2", Version_1_000, "Z2", Bundled("N9191A-Z1"));
                c.AddBundleWithStdOpts("N9191B-Z3", Version_1_000, "Z3", Bundled("N9191A-Z1"));
                c.AddFeature("N9191A-Z4", Version_1_000, "Z4");
            };

            // With the filter on, only Z1 and Z4 remain; its option combos, trial, beta and both
            // bundles are dropped.
            Assert.Equal(new[] { "N9191A-Z1", "N9191A-Z4" }, Features(Catalog(populate, filter: true)));
            // Unfiltered, 12 entries: 5 for Z1 (itself, FP, TP, TRL, BETA), 1 for Z2, 5 for Z3
            // with standard options (itself, FP, TP, TRL, BETA under N9191B) and 1 for Z4.
            Assert.Equal(12, Catalog(populate, filter: false).LicenseList.Length);
        }

        [Fact]
        public void Bundles_AreAddedOnlyWithSomethingToBundle()
        {
            CatalogTests catalog = Catalog(c =>
            {
                // Empty and null member lists add nothing unless alwaysAdd is set; the empty model
                // bundle is dropped too.
                c.AddBundle("N9192A-Z1", Version_1_000, "Empty", new PhysicalLicenseBundleEntryInfo[0]);
                c.AddBundle("N9192A-Z2", Version_1_000, "None", null);
                c.AddBundle("N9192A-Z3", Version_1_000, "Always", new PhysicalLicenseBundleEntryInfo[0], alwaysAdd: true);
                c.AddBundleWithStdOpts("N9192B-Z4", Version_1_000, "Empty", new PhysicalLicenseBundleEntryInfo[0]);
                c.AddBundleWithStdOpts("N9192C-Z5", Version_1_000, "Z5", Bundled("N9192A-Z9"));
                c.AddBundleWithStdOpts("N9192C-Z6", Version_1_000, "Z6", Bundled("N9192A-Z8"));
                c.AddModelImplicitBundle(new PhysicalLicenseBundleEntryInfo[0]);
                c.AddModelImplicitBundle(Bundled("N9192A-Z7"));
            });

            // The non-empty implicit bundle is listed under TestHost.Model, and the two N9192C
            // bundles share one TRL and one BETA entry.
            Assert.Equal(new[] { TestHost.Model, "N9192A-Z3", "N9192C-BETA", "N9192C-TRL", "N9192C-Z5", "N9192C-Z5FP", "N9192C-Z5TP", "N9192C-Z6", "N9192C-Z6FP", "N9192C-Z6TP" },
                Features(catalog));
            // One trial bundle per base, holding what every bundle of that base holds.
            var trial = (PhysicalLicenseBundleCreateInfo)Entry(catalog, "N9192C-TRL");
            // The trial bundle is named after Z5, the first bundle for the base.
            Assert.Equal("Z5 (Trial)", trial.Description);
            // It holds the union of Z5's and Z6's members, Z9 and Z8.
            Assert.Equal(new[] { "N9192A-Z8", "N9192A-Z9" }, trial.BundledLicenses.Keys.Select(e => e.Feature));
            Assert.Equal(2, ((PhysicalLicenseBundleCreateInfo)Entry(catalog, "N9192C-BETA")).BundledLicenses.Count);
            // The bundle named after the model is flagged as model-based.
            Assert.True(Entry(catalog, TestHost.Model).IsModelBasedBundle);
        }

        [Fact]
        public void CommonGpVsaFeatures_AreAddedOncePerProcess()
        {
            Action<CatalogTests> populate = c =>
            {
                // Both calls run in each of the two catalogs built below.
                c.AddCommonGpVsaFeatures();
                c.AddCommonGpVsaFeaturesWithBaseCombos(Vsa89601XLicenses.Vsa89601XBase, "Z1", "VSA Z1", Version_1_000, EnablesUiType.Full);
            };
            CatalogTests first = Catalog(populate);
            CatalogTests second = Catalog(populate);

            // Combo names put FP or TP right after the 89601X base, before the option.
            string[] combos = { "89601X-Z1", "89601XFP-Z1", "89601XTP-Z1" };
            string[] common = Vsa89601XLicenses.Vsa89601XFeatures.Where(f => f.IsBaseOption).Select(f => f.Feature).ToArray();
            Assert.Equal(common.Concat(combos).OrderBy(f => f, StringComparer.Ordinal), Features(first));
            // The common set was added once in this process, so the second catalog gets only the
            // combos.
            Assert.Equal(combos, Features(second));
            // The TP combo's description gains "(Transportable)".
            Assert.Equal("VSA Z1 (Transportable)", Entry(second, "89601XTP-Z1").Description);
        }

        // J3: a dated license version earns the levels of the firmware released by that date.
        [Fact]
        public void DatedLicenseVersion_EarnsLevelsReleasedByItsDate()
        {
            // Level 1 arrives with the firmware released on 2024-01-15, level 2 with the one
            // released on 2025-01-15.
            var info = new EnhancementInfo("Z enhancement", new[]
            {
                new EnhancementLevelEntry("A", "Z1", 1, new FwRev("A.91.00", new DateTime(2024, 1, 15))),
                new EnhancementLevelEntry("A", "Z1", 2, new FwRev("A.92.00", new DateTime(2025, 1, 15))),
            });
            TestHost.Handler.AddFactory(Catalog(c =>
            {
                foreach (string version in new[] { "2023.1201", "2024.0601", "2025.0601" })
                {
                    // The same feature three times, with three versions and one shared level
                    // table.
                    c.AddFeature("N9193A-Z1", version, "Z1", info.GetLevel("A", "Z1"));
                }
            }));

            // Expected levels 0, 1 and 2: the first version falls before both release dates, the
            // second after the first release only, the third after both.
            Assert.Equal(new[] { 0, 1, 2 }, new[] { "2023.1201", "2024.0601", "2025.0601" }
                .Select(v => TestHost.Handler.GetPhysicalLicenseInfo(new PhysicalLicenseKey("N9193A-Z1", v)).EnhancementLevel));
        }

        [Fact]
        public void DefaultLevels_OfEnhancementInfo()
        {
            // The release date 2025-03-01 decides which dated versions earn level 2.
            var release = new FwRev("A.93.00", new DateTime(2025, 3, 1));
            var info = new EnhancementInfo("Z enhancement", new[]
            {
                new EnhancementLevelEntry("A", "Z1", 1),
                new EnhancementLevelEntry("A", "Z1", 2, release),
                new EnhancementLevelEntry("A", "Z1", 2, FwRev.MXA1), // a second level 2 is ignored
                new EnhancementLevelEntry("B", 3, release),
            });
            EnhancementVersionToLevelTable table = info.GetLevel("A", "Z1");

            // The day before the release earns only the undated level 1.
            Assert.Equal(1, table.GetLevel(new DateTime(2025, 2, 28)));
            Assert.Equal(2, table.GetLevel(release.ReleaseDate));
            // An undated version earns the highest level.
            Assert.Equal(2, table.GetLevel(DateTime.MinValue)); // an undated version
            // An unknown feature earns level 0.
            Assert.Equal(0, info.GetLevel("A", "Z9").GetLevel(DateTime.MinValue));
            // Only the A/Z1 entries name an enhancement feature; the B entry is a generation level
            // only.
            Assert.Equal(new[] { "A-Z1" }, info.EnhancementFeatures.Select(e => e.FeatureId.ToString()));

            // The catalog takes the levels of each generation and enhancement feature.
            CatalogTests catalog = Catalog(c =>
            {
                c.AddEnhancementFeatures("9194", info);
                c.AddModelBasedMulitTierFeatureWithOptionCombos("9195", "Z2", "Z2", Version_1_000, info);
            });
            // A dated version before the release earns level 1, also for the FP combo.
            Assert.Equal(1, Level(Entry(catalog, "N9194A-Z1FP"), "2025.0228"));
            Assert.Equal("Z enhancement", Entry(catalog, "N9194A-Z1").Description);
            // The generated trial entry is expected to have no level limit.
            Assert.Equal(int.MaxValue, Level(Entry(catalog, "N9194A-TRL"), "2025.0228"));
            // Tier B takes level 3 from the B entry, whose release date the version reaches.
            Assert.Equal(3, Level(Entry(catalog, "N9195B-Z2TP"), "2025.0301"));
            // Multi-tier trial entries take level 2 here.
            Assert.Equal(2, Level(Entry(catalog, "N9195A-TRL"), "1.000"));
        }

        [Fact]
        public void TrialAndBetaLevels_AreHeldToTheRunningFirmware()
        {
            string running = XsaConfigUtil.AppSettings[FwRev.SystemFwRevSetting];
            // Sets the running firmware to A.94.50 for this test; the old value is restored in
            // finally.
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

                // Without a date, the highest level for A/Z1 is 3.
                Assert.Equal(3, info.GetLevel("A", "Z1").GetLevel(DateTime.MinValue));
                // Trial licenses earn only levels released by the running A.94.50: level 1
                // (A.94.00).
                Assert.Equal(1, trial.GetLevel(DateTime.MinValue));
                // A date before level 1's release date earns nothing.
                Assert.Equal(0, trial.GetLevel(new DateTime(2024, 1, 1)));
                // Beta licenses earn a level from its beta revision; of a level that two features
                // share, the earliest revisions count.
                Assert.Equal(3, beta.GetLevel(DateTime.MinValue));
                // Generation B's only beta revision, A.98.00, is later than the running firmware,
                // so it earns 0.
                Assert.Equal(0, info.GetBetaLevel("B").GetLevel(DateTime.MinValue));
                Assert.Equal(new[] { 1, 3, 3 }, new[] { info.MaxTrialLevel, info.MaxBetaLevel, info.MaxLevel });
                // For an unknown generation, the trial table is expected to give level 1.
                Assert.Equal(1, info.GetTrialLevel("Q").GetLevel(DateTime.MinValue));

                XsaConfigUtil.AppSettings[FwRev.SystemFwRevSetting] = "A.96.00";
                // The same trial table now gives 3, so the running firmware is read when a level
                // is looked up, not when the table is made.
                Assert.Equal(3, trial.GetLevel(DateTime.MinValue));
            }
            finally
            {
                XsaConfigUtil.AppSettings[FwRev.SystemFwRevSetting] = running;
            }
        }
    }
}
