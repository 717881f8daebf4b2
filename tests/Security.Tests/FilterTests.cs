/*
 * Tests how search filters and match criteria decide which physical licenses count for a logical
 * license or a map entry. Each test makes its physical licenses through L, which registers a
 * one-feature Catalog with the shared test handler and reads back the license made for that key.
 * Set changes a license's state and raises the matching notification, so logical licenses that
 * follow it can react. Tests that make licenses available turn them off again in finally, so later
 * tests start from unlicensed keys. OnModel swaps the configured model number for one action and
 * restores it even if the action throws.
 */
using System;
using Agilent.SA.InstInterfaces;
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.LogicalLicenses;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenses;
using Agilent.SA.Utils;
using Keysight.SA.InstConfInterfaces;
using Xunit;
using Lic = Agilent.SA.PhysicalLicenses.PhysicalLicenseBase;

namespace Security.Tests
{
    public class FilterTests
    {
        /// <summary>
        /// Hardware option keys are the host model, a dash and the option, so Hw + "J1P" forms a
        /// key for one of the model's own options.
        /// </summary>
        private const string Hw = TestHost.Model + "-";
        private const LicenseSpecialGroupEnum Sa = LicenseSpecialGroupEnum.Sa;

        // A catalog of one feature, with its version and enhancement level.
        private class Catalog : PhysicalLicenseFactoryBase
        {
            /// <summary>
            /// PopulateLicenseList takes no arguments, so Get passes the feature, version and level
            /// through these static fields; they hold the values of the most recent Get only.
            /// </summary>
            private static string _feature, _version;
            private static int _level;

            /// <summary>
            /// The constructor is private so each factory comes from Get, after the static fields
            /// have been set.
            /// </summary>
            private Catalog()
            {
            }

            protected override void PopulateLicenseList()
            {
                // Registers the single feature for every OS, enabling no UI, at the stored
                // enhancement level.
                AddFeature(_feature, _version, "J10", EnablesUiType.None, PhysicalLicenseOS.All, _level);
            }

            /// <summary>
            /// The fields must be set before AddFactory, since population reads them; the cast to
            /// the base type lets tests write State and call Notify.
            /// </summary>
            public static Lic Get(string feature, string version, int level)
            {
                _feature = feature;
                _version = version;
                _level = level;
                TestHost.Handler.AddFactory(new Catalog());
                return (Lic)TestHost.Handler.GetPhysicalLicenseInfo(new PhysicalLicenseKey(feature, version));
            }
        }

        // An available license with an option beside generation and tier, which no parsed feature has.
        private class Info : PhysicalLicenseInfo, IPhysicalLicenseInfo
        {
            /// <summary>
            /// The feature name joins base, generation, tier and option; for example, Info("E",
            /// "1", "TRL") is named with generation E, tier 1 and option TRL.
            /// </summary>
            public Info(string gen, string tier, string option)
                : base(null, "N9174" + gen + "-" + tier + option, null, "1.000", PhysicalLicenseState.Available, null, null, false, EnablesUiType.None, 0)
            {
                // The fixed-option identifier carries tier, generation and the extra option, and
                // its resolved fields replace the base feature data so criteria can read the
                // option.
                FeatureData = new PhysicalLicenseAppFixedOptIdentifier(Feature, "9174", "N", "", tier, gen, option, true, false, false, false, true, true).ResolveFields(Feature);
            }

            /// <summary>
            /// Re-listing IPhysicalLicenseInfo on the class makes interface access to a matching
            /// FeatureData member resolve to this hiding property.
            /// </summary>
            public new IPhysLicFeatureResolvedData FeatureData { get; }
        }

        /// <summary>
        /// Only Newer carries an InitialRelease attribute; the map test compares it with an entry
        /// that names a running firmware revision instead.
        /// </summary>
        private enum MapType { Plain, [InitialRelease("A.99.00")] Newer }

        private class AppGenerations : LogicalLicenseBase
        {
            public AppGenerations()
            {
                Feature = "J10AppGenerations";
                // Registers base 9171, generation B as the application id, so a generation A key
                // of that base does not enable the license.
                AddApplicationId("9171", "B");
            }
        }

        private class EssentialLevel3 : RevenueRecognitionLicenseN9060ABase
        {
            /// <summary>
            /// Passes feature id, description and essential level 3 to the revenue-recognition
            /// base.
            /// </summary>
            public EssentialLevel3() : base("J10Essential", "J10 essential", 3)
            {
            }
        }

        private static Lic L(string feature, string version = "1.000", int level = 0)
        {
            return Catalog.Get(feature, version, level);
        }

        private static IPhysLicFeatureTemplateData EssentialFw(string baseId, string option)
        {
            // Template data for an option of generation A; for example, baseId "9060" with option
            // "EIQ" yields feature "N9060A-EIQ".
            return new PhysicalLicenseAppFixedOptIdentifier("N" + baseId + "A-" + option, baseId, "N", "A", option, true, false, true);
        }

        private static void Set(bool on, params Lic[] licenses)
        {
            foreach (var license in licenses)
            {
                // State is set before Notify so listeners that read State during the event see the
                // new value.
                license.State = on ? PhysicalLicenseState.Available : PhysicalLicenseState.NotLicensed;
                license.Notify(on ? PhysicalLicenseEventType.Added : PhysicalLicenseEventType.Removed);
            }
        }

        // Runs the action on another model (the naming conventions read it per call).
        private static void OnModel(string model, Action action)
        {
            var config = (XsaConfiguration)InstrumentServiceProvider.GetService<IxSAConfiguration>();
            // The model number is saved so finally can restore it, keeping later tests on the host
            // model.
            string saved = config.ModelNumber;
            config.ModelNumber = model;
            try
            {
                action();
            }
            finally
            {
                config.ModelNumber = saved;
            }
        }

        // J10: a logical license follows only the physical licenses that pass its search filter.
        [Fact]
        public void ApplicationId_FollowsOnlyGenerationsItsFilterPasses()
        {
            Lic genA = L("N9171A-1FP"), genB = L("N9171B-1FP");
            var license = new AppGenerations();
            license.Initialize();
            try
            {
                // The generation A key is left out of the dependents when the license initializes,
                // not just ignored when it changes.
                Assert.DoesNotContain(genA.Key, license.DependentLicenses);
                Set(true, genA);
                // Only generation A is available, which the filter rejects, so the license stays
                // off.
                Assert.False(license.State);
                Set(true, genB);
                Assert.True(license.State);
            }
            finally
            {
                Set(false, genA, genB);
                license.Dispose();
            }
        }

        [Fact]
        public void PrefixLists_AcceptOrRejectTheListedPrefixes()
        {
            Lic xSeries = L("N9172A-1FP"), hwOption = L(Hw + "J1P"), pxa = null;
            // This key has a "v" prefix, so it is made while another model is configured.
            OnModel("N9030B", () => pxa = L("v9172A-1FP"));
            var acceptV = new PrefixListAcceptFilter(new[] { "v" });
            // Prefixes compare without case: "v" accepts this license here, and below "V" rejects
            // it.
            Assert.True(acceptV.PassesFilter(pxa));
            Assert.True(acceptV.PassesFilter(pxa.TemplateData));
            Assert.False(acceptV.PassesFilter(xSeries));
            // A null license fails the filter instead of throwing.
            Assert.False(acceptV.PassesFilter((IPhysicalLicense)null));
            // A list holding the empty prefix accepts the host's hardware option, both as a
            // license and as template data.
            Assert.True(new PrefixListAcceptFilter("").PassesFilter(hwOption));
            Assert.True(new PrefixListAcceptFilter("").PassesFilter(hwOption.TemplateData));
            var rejectV = new PrefixListRejectFilter("V");
            Assert.False(rejectV.PassesFilter(pxa));
            Assert.True(rejectV.PassesFilter(hwOption));

            // A dynamic prefix stands for the running model's own prefix.
            var dynamic = new PhysicalLicenseAppIdentifier("*9172A-1FP", "9172", "*", "A", "1", true, true, true, true, true);
            var acceptM = new PrefixListAcceptFilter("M");
            // On the test host the "*" prefix does not stand for M, so the filter rejects it;
            // under a model beginning with M it passes.
            Assert.False(acceptM.PassesFilter(dynamic));
            OnModel("M90XA", () => Assert.True(acceptM.PassesFilter(dynamic)));
        }

        [Fact]
        public void EssentialFwFilter_RejectsListedOptionsOf9060Only()
        {
            var filter = new EssentialFwImplicitLicFilter(EssentialFwImplicitLicFilter.RejectEiqList);
            // Listed options compare with case: "EIQ" is rejected but "eiq" passes, and base 9061
            // passes even with "EIQ".
            Assert.False(filter.PassesFilter(EssentialFw("9060", "EIQ")));
            Assert.True(filter.PassesFilter(EssentialFw("9060", "eiq")));
            Assert.True(filter.PassesFilter(EssentialFw("9061", "EIQ")));
            // A 9060 license with option 1FP is not in the list, so it passes.
            Assert.True(filter.PassesFilter(L("N9060A-1FP")));
            Assert.False(filter.PassesFilter((IPhysicalLicense)null));
        }

        [Fact]
        public void SpecialGroupFilters_JudgeOnlyMembersOfTheirGroup()
        {
            var b40 = new PhysicalLicenseHwOptIdentifier(Hw + "b40", TestHost.Model, "b40", Sa);
            var b25 = new PhysicalLicenseHwOptIdentifier(Hw + "B25", TestHost.Model, "B25", Sa);
            // Subset entries compare without case: b40 is listed and passes, while B25 is not and
            // fails.
            var accept = new SpecialGroupAcceptOptSubsetFilter(Sa, new[] { "b40", "B85" });
            Assert.True(accept.PassesFilter(b40));
            Assert.False(accept.PassesFilter(b25));
            // J1S is not a member of the group built here, so this filter lets it through.
            Assert.True(accept.PassesFilter(L(Hw + "J1S")));
            // A null subset accepts no member of the group, while a null reject subset below
            // rejects none.
            Assert.False(new SpecialGroupAcceptOptSubsetFilter(Sa, (string)null).PassesFilter(b40));
            var reject = new SpecialGroupRejectSubsetFilter(Sa, "B40");
            // "B40" rejects the key written b40, so reject entries compare without case too.
            Assert.False(reject.PassesFilter(b40));
            Assert.True(reject.PassesFilter(b25));
            Assert.True(new SpecialGroupRejectSubsetFilter(Sa, (string)null).PassesFilter(b40));
            Assert.False(reject.PassesFilter((IPhysicalLicense)null));
        }

        [Fact]
        public void GenerationFilters_EarliestAndList()
        {
            Lic genA = L("N9171A-1FP"), genB = L("N9171B-1FP"), none = L(Hw + "J1G");
            var fromB = new EarliestGenerationFilter("b");
            // The earliest generation is B: generation A fails, B passes, and a hardware key with
            // no generation passes.
            Assert.False(fromB.PassesFilter(genA));
            Assert.True(fromB.PassesFilter(genB));
            Assert.True(fromB.PassesFilter(none));
            Assert.False(fromB.PassesFilter((IPhysicalLicense)null));
            // The list compares without case, so "a" accepts generation A and B is rejected; the
            // hardware key again passes.
            var aOrC = new GenerationListFilter(new[] { "a", "C" });
            Assert.True(aOrC.PassesFilter(genA));
            Assert.False(aOrC.PassesFilter(genB));
            Assert.True(aOrC.PassesFilter(none));
        }

        [Fact]
        public void MatchCriteria_AllRequestedFieldsMustMatch()
        {
            Lic a2 = L("N9173A-2FP"), b2 = L("N9173B-2FP", "2.000"), c2 = L("N9173C-2FP", "3.000");
            // Fields are prefix, base, generation, tier and option, and a null field is not
            // checked; "n" matching prefix N shows prefixes compare without case.
            var criteria = new PhysLicenseMatchCriteria(new[] { "n" }, new[] { "9173", " " }, new[] { "A", "b" }, new[] { "2" }, null);
            Assert.True(criteria.IsMatch(a2));
            Assert.False(criteria.IsMatch(null));
            // An option list alone does not match a key whose option differs.
            Assert.False(new PhysLicenseMatchCriteria(null, null, null, null, new[] { "J1M" }).IsMatch(a2));
            // A blank prefix and the model as base match the host's own hardware option, here
            // written in lower case.
            Assert.True(new PhysLicenseMatchCriteria(new[] { " " }, new[] { TestHost.Model }, null, null, new[] { "J1M" }).IsMatch(L(Hw + "j1m")));

            // Only available matches count, with the highest version among them.
            bool found = false;
            double version = 0;
            try
            {
                // b2 is not yet available, so found stays false.
                criteria.UpdateStatus(b2, ref found, ref version);
                Assert.False(found);
                Set(true, a2, b2, c2);
                // Trace: b2 matches and sets version 2.0; a2 matches at 1.0 and keeps 2.0; c2 is
                // generation C, outside the list, so its 3.0 is ignored.
                foreach (var license in new[] { b2, a2, c2 })
                {
                    criteria.UpdateStatus(license, ref found, ref version);
                }
                Assert.True(found);
                Assert.Equal(2.0, version);
            }
            finally
            {
                Set(false, a2, b2, c2);
            }
        }

        [Fact]
        public void TrialBetaEosTierAndLevelCriteria()
        {
            // Trial and beta: their option with the base, and for tiers the end-of-support generations.
            Assert.True(new PhysLicTrialCriteria(TestHost.Model).IsMatch(L(Hw + "TRL")));
            Assert.True(new PhysLicBetaCriteria(new[] { TestHost.Model }).IsMatch(L(Hw + "BETA")));
            // Trial keys for a tier count only in the end-of-support generations: generation E
            // matches, while A does not.
            Assert.True(new PhysLicTrialForTierCriteria("9174", "1").IsMatch(new Info("E", "1", "TRL")));
            Assert.False(new PhysLicTrialForTierCriteria("9174", "1").IsMatch(new Info("A", "1", "TRL")));

            // Major tiers: generation R before end of support; after it, trial and beta keys only when asked.
            Lic d1 = L("N9174D-1FP");
            Assert.True(new PhysLicMajorTierCriteria("9174", "1").IsMatch(new Info("R", "1", "X")));
            var major = new PhysLicMajorEosTierCriteria("9174", "1");
            // Before end of support, generation D matches with a plain option; its TRL key does
            // not, and neither does E's BETA key unless the fourth argument is true.
            Assert.True(major.IsMatch(d1));
            Assert.True(major.IsMatch(new Info("D", "1", "X")));
            Assert.False(major.IsMatch(new Info("D", "1", "TRL")));
            Assert.False(major.IsMatch(new Info("E", "1", "BETA")));
            Assert.True(new PhysLicMajorEosTierCriteria("9174", "1", null, true).IsMatch(new Info("E", "1", "BETA")));

            // End of support: tier 0 of the EOS generations, dated on or after the minimum.
            var eos = new PhysLicenseEosCriteria("9174", new DateTime(2023, 7, 1));
            // The version carries the key's date: the one before the minimum fails, the one at it
            // passes, and the tier 1 key fails whatever its date.
            Assert.False(eos.IsMatch(L("N9174D-0FP", "2023.0615")));
            Assert.True(eos.IsMatch(L("N9174D-0FP", "2023.0701")));
            Assert.False(eos.IsMatch(L("N9174D-1FP", "2023.0801")));

            // Enhancement level: at least the level, of the standard A/B/C generations.
            var level2 = new PhysLicEnhancementLevelCriteria("9175", 2);
            // Level 1 is below 2 and fails; B at level 2 passes; D fails even at level 3, since
            // only A, B and C count.
            Assert.False(level2.IsMatch(L("N9175A-1FP", "1.000", 1)));
            Assert.True(level2.IsMatch(L("N9175B-1FP", "1.000", 2)));
            Assert.False(level2.IsMatch(L("N9175D-1FP", "1.000", 3)));
        }

        [Fact]
        public void PhysToLogicalMaps_TrackActiveMatchesAndInitialRelease()
        {
            Lic low = L("N9177A-1FP", "1.000", 2), high = L("N9177B-1FP", "3.000", 3);
            var option = new PhysToLogicalLicMapInfoOption<MapType>(new PhysLicenseMatchCriteria(null, new[] { "9177" }, null, null, null), false, 0, MapType.Plain);
            var level2 = new PhysLicEnhancementLevelCriteria("9177", 2);
            var released = new PhysToLogicalLicMapInfoEnhLevel<MapType>(level2, false, 0, MapType.Plain, new FwRev("A.01.00"));
            var newer = new PhysToLogicalLicMapInfoEnhLevel<MapType>(level2, false, 0, MapType.Newer);
            try
            {
                // Nothing is available yet, so no evaluation succeeds.
                Assert.False(option.EvaluatePhysicalLicense(high));
                Set(true, low, high);
                Assert.True(option.EvaluatePhysicalLicense(high));
                Assert.True(option.EvaluatePhysicalLicense(low));
                Assert.True(option.Found);
                // high is evaluated first and sets 3.0; low's 1.000 does not lower it, so the
                // highest version is kept.
                Assert.Equal(3.0, option.Version);
                // Reset clears Found and Version so the entry can be evaluated again from scratch.
                option.Reset();
                Assert.False(option.Found);
                Assert.Equal(0.0, option.Version);

                // Before the feature's first release (A.99.00, running A.01.00) only the exact level enables it.
                Assert.True(released.IsMatch(high));
                Assert.False(released.IsMatch(L("N9175B-1FP", "1.000", 2)));
                // Newer carries the initial-release attribute, so level 3 does not match and only
                // low, at exactly level 2, does.
                Assert.False(newer.IsMatch(high));
                Assert.True(newer.IsMatch(low));
            }
            finally
            {
                Set(false, low, high);
            }
        }

        [Fact]
        public void RevenueRecognition_FiltersOutLowerEssentialTiersOfGenerationA()
        {
            Lic tier1 = L("N9060A-1FP"), tier3 = L("N9060A-3FP"), genB = L("N9060B-1FP");
            var level3 = new EssentialLevel3();
            level3.Initialize();
            try
            {
                // Generation A keys below tier 3 do not enable the license, while tier 3 and any
                // generation B key do.
                Assert.False(level3.FeatureEnablesLicense("N9060A-1FP"));
                Assert.False(level3.FeatureEnablesLicense("N9060A-2FP"));
                Assert.True(level3.FeatureEnablesLicense("N9060A-3FP"));
                Assert.True(level3.FeatureEnablesLicense("N9060B-1FP"));
                // Key filtering also shapes the dependents: tier 1 is left out, while tier 3 is
                // included.
                Assert.DoesNotContain(tier1.Key, level3.DependentLicenses);
                Assert.Contains(tier3.Key, level3.DependentLicenses);
                Set(true, tier1);
                // Only a filtered-out key is available, so the license stays off until the
                // generation B key arrives.
                Assert.False(level3.State);
                Set(true, genB);
                Assert.True(level3.State);
            }
            finally
            {
                // tier3 never became available here, so only these two are turned off.
                Set(false, tier1, genB);
                level3.Dispose();
            }
        }
    }
}
