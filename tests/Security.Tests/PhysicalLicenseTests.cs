/*
 * Tests the physical license layer. FeatureToFeatureData sorts feature strings into option,
 * application and as-is identifiers. Licenses made through TestHost's handler validate to
 * NotLicensed. CatalogFactory builds bundles and multi-packs, and PhysicalLicenseBaseEx merges
 * definitions, formats StateSummary, checks passwords and produces encrypted data. The Lic, Def
 * and Data helpers build the licenses and definitions that the last three tests compare.
 */
using System.Linq;
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenses;
using Xunit;

namespace Security.Tests
{
    public class PhysicalLicenseTests
    {
        // J1: identify a feature string.
        [Fact]
        public void FindFeature_IdentifiesHwOptionApplicationAndBlank()
        {
            Assert.Equal(TestHost.Model, TestHost.Handler.GetModelNumber());
            FeatureToFeatureData features = FeatureToFeatureData.Instance;

            // A hardware option resolves to the identifier whose group id and option are the text
            // after the dash.
            IPhysLicFeatureTemplateData hwOption = features.FindFeature("N9099B-P03");
            Assert.IsType<PhysicalLicenseHwOptIdentifier>(hwOption);
            Assert.Equal("P03", hwOption.LicenseGroupId);
            Assert.Equal("P03", hwOption.ResolveFields("N9099B-P03").Option);

            // An application feature splits into fields: "N9098A-2FP" gives prefix N, base id
            // 9098, generation A and tier 2.
            IPhysLicFeatureTemplateData application = features.FindFeature("N9098A-2FP");
            Assert.IsType<PhysicalLicenseAppIdentifier>(application);
            IPhysLicFeatureResolvedData fields = application.ResolveFields("N9098A-2FP");
            Assert.Equal("N", fields.Prefix);
            Assert.Equal("9098", fields.BaseId);
            Assert.Equal("A", fields.Generation);
            Assert.Equal("2", fields.Tier);

            // A whitespace-only string falls through to the as-is identifier, with an empty ID.
            IPhysLicFeatureTemplateData blank = features.FindFeature("  ");
            Assert.IsType<PhysicalLicenseAsIsIdentifier>(blank);
            Assert.Equal(string.Empty, blank.ID);
        }

        // J4: a license of the application's catalog, created through the handler, validates
        // against the refusing licence server.
        [Fact]
        public void CreatedLicense_ValidatesToNotLicensed()
        {
            PhysicalLicenseBase license = TestHost.AddFactory(
                f => f.Feature(TestFactory.Model + "-PFR", "Precision frequency reference"), "N9099B-PFR");

            Assert.IsType<PhysicalLicenseBaseEx>(license);
            // Validation against the test server leaves the license NotLicensed, so neither
            // lookup, by license or by group id, finds it installed.
            license.Validate();
            Assert.Equal(PhysicalLicenseState.NotLicensed, license.State);
            Assert.False(TestHost.Handler.IsLicenseInstalled(license));
            Assert.False(TestHost.Handler.IsLicenseInstalled("PFR", GroupByEnum.LicenseGroupId));
            Assert.Contains("State=NotLicensed", license.StateSummary);
        }

        // J4 rules: a bundle keeps the entries of this OS that pass the model's filter, a wildcard
        // entry taking the bundle's version; a multi-pack license takes its slot count.
        [Fact]
        public void CreatePhysicalLicense_MakesBundlesAndMultiPacks()
        {
            // Picks whichever of Windows or Linux the host is not running, so the entry is
            // filtered out on either OS.
            PhysicalLicenseOS otherOS = PhysicalLicenseEnumUtil.CurrentOS == PhysicalLicenseOS.Windows ? PhysicalLicenseOS.Linux : PhysicalLicenseOS.Windows;
            var bundle = new PhysicalLicenseBundleCreateInfo("N9099B-Q1B", "1.000", "Test bundle", new[]
            {
                new PhysicalLicenseBundleEntryInfo("N9099B-Q1C", "*", "Kept", PhysicalLicenseOS.All, true),
                new PhysicalLicenseBundleEntryInfo("N9099B-Q1D", "1.000", "Refused by the model"),
            });
            // Past the definition's own OS filter, as a merged definition's entries are.
            var otherOsEntry = new PhysicalLicenseBundleEntryInfo("N9099B-Q1E", "1.000", "Other OS", otherOS);
            bundle.BundledLicenses.Add(otherOsEntry, otherOsEntry);
            // Q1D is expected to be dropped from the bundle, as its entry text says; it is also
            // the call's trailing argument.
            CatalogFactory factory = CatalogFactory.Add(f =>
            {
                f.Add(bundle);
                f.Add(new MultiPackPhysicalLicenseCreationInfo("N9099B-Q1M", "1.000", "Test pack", 4));
            }, "N9099B-Q1D");

            var made = Assert.IsType<PhysicalLicenseBundle>(CatalogFactory.Held("N9099B-Q1B"));
            // Only Q1C survives, and its "*" version is replaced by the bundle's 1.000, so its key
            // reads feature:version.
            Assert.Equal(new[] { "N9099B-Q1C:1.000" }, made.BundledLicenses.Select(entry => entry.Key.ToString()));
            // Every kept entry also counts as a hardware entry.
            Assert.Equal(made.BundledLicenses, made.BundledHwLicenses);
            Assert.Contains(", Bundle", made.StateSummary);
            // The factory records the firmware versions its filter used, and each one must equal
            // the handler's FwVersion.
            Assert.NotEmpty(factory.FilterFwVersions);
            Assert.All(factory.FilterFwVersions, fw => Assert.Equal(TestHost.Handler.FwVersion.ToString(), fw));
            // The multi-pack keeps the slot count of 4 it was created with.
            Assert.Equal(4, Assert.IsType<MultiPackPhysicalLicenseBase>(CatalogFactory.Held("N9099B-Q1M")).NumSlots);
        }

        /// <summary>
        /// Always feature Q1F, so only version, UI and level vary between the licenses being
        /// merged.
        /// </summary>
        private static PhysicalLicenseBaseEx Lic(string version, EnablesUiType ui, int level)
        {
            return new PhysicalLicenseBaseEx(TestHost.Handler, "N9099B-Q1F", version, "Test", ui, level);
        }

        private static PhysicalLicenseCreationInfo Def(string feature, string version, int level)
        {
            return CatalogFactory.Definition(feature, version, EnablesUiType.Full, level);
        }

        /// <summary>
        /// No UI and a default description and level, so callers vary feature and version and can
        /// show that the rest do not count.
        /// </summary>
        private static string Data(string feature, string version, string desc = "One", int level = 0)
        {
            return new PhysicalLicenseBaseEx(TestHost.Handler, feature, version, desc, EnablesUiType.None, level).GetEncryptedData();
        }

        // J4 rules: both forms of MergeDefinition raise the enhancement level and OR EnablesUI,
        // only for the same feature and version.
        [Fact]
        public void MergeDefinition_WidensOnlyTheSameLicense()
        {
            PhysicalLicenseBaseEx license = Lic("1.000", EnablesUiType.Constrained, 1);
            // A different version or a different feature is rejected, and the level stays at 1.
            Assert.False(license.MergeDefinition(Def("N9099B-Q1F", "2.000", 5)));
            Assert.False(license.MergeDefinition(Def("N9099B-Q1G", "1.000", 5)));
            Assert.Equal(1, license.EnhancementLevel);
            // Level 3 on the same key is accepted; level 2 then returns false because nothing
            // widens, even though Full is already ORed in.
            Assert.True(license.MergeDefinition(Def("N9099B-Q1F", "1.000", 3)));
            Assert.False(license.MergeDefinition(Def("N9099B-Q1F", "1.000", 2)));
            Assert.Equal(3, license.EnhancementLevel);
            Assert.Equal(EnablesUiType.Full | EnablesUiType.Constrained, license.EnablesUI);

            PhysicalLicenseBaseEx other = Lic("1.000", EnablesUiType.EnablesNoUi, 4);
            // The license form behaves the same way: a different version is refused, level 4
            // raises 3 to 4 and adds EnablesNoUi, and a later level 2 changes nothing.
            Assert.False(license.MergeDefinition((IPhysicalLicenseInfo)Lic("2.000", EnablesUiType.EnablesNoUi, 4)));
            Assert.Equal(3, license.EnhancementLevel);
            Assert.True(license.MergeDefinition((IPhysicalLicenseInfo)other));
            Assert.False(license.MergeDefinition((IPhysicalLicenseInfo)Lic("1.000", EnablesUiType.Full, 2)));
            Assert.Equal(4, license.EnhancementLevel);
            Assert.Equal(EnablesUiType.Full | EnablesUiType.Constrained | EnablesUiType.EnablesNoUi, license.EnablesUI);
        }

        // J4 rules: StateSummary names the state and, where set, checkout, provider, expiry, UI, level and transport.
        [Fact]
        public void StateSummary_TellsTheLicensesState()
        {
            var plain = new PhysicalLicenseBaseEx(TestHost.Handler, "N9099B-Q1H", "1.000", "Plain");
            plain.Validate();
            // A minimal summary: the key, the quoted description, a group taken from the option,
            // the state and HW=Unknown.
            Assert.Equal("N9099B-Q1H:1.000 - 'Plain', Group=Q1H, State=NotLicensed, HW=Unknown", plain.StateSummary);

            // int.MaxValue as the level is printed as "Minor Enh=Max".
            var full = new PhysicalLicenseBaseEx(TestHost.Handler, "N9099B-Q1H", "2.000", "Full", EnablesUiType.Full, int.MaxValue);
            full.Provider = new TestServer();
            // With the test server as provider, a checkout at AcquisitionStart gives EnabledInUse
            // and C/O=Acquisition.
            full.TryCheckout(PhysLicCheckoutContext.AcquisitionStart);
            full.ExpirationDate = "1-jan-2030";
            full.Transportable = true;
            Assert.Equal("N9099B-Q1H:2.000 - 'Full', Group=Q1H, State=EnabledInUse, C/O=Acquisition, Provider=TestServer, exp=1-jan-2030, UI=Full, Minor Enh=Max, HW=Unknown, Transportable",
                full.StateSummary);
        }

        // J4 rules: a wrong password is refused; the encrypted data depends on feature and version only.
        [Fact]
        public void PasswordAndEncryptedData()
        {
            var license = new PhysicalLicenseBaseEx(TestHost.Handler, "N9099B-Q1K", "1.000", "One");
            // Both the empty string and a wrong 32-character value are refused.
            Assert.False(license.IsPasswordValid(string.Empty));
            Assert.False(license.IsPasswordValid("D0DBF58B02CA8CF0022F7A98CD21A22B"));

            string data = license.GetEncryptedData();
            // Equal despite a different description and level, but different when the version or
            // the feature changes.
            Assert.Equal(data, Data("N9099B-Q1K", "1.000", "Other", 2));
            Assert.NotEqual(data, Data("N9099B-Q1K", "2.000"));
            Assert.NotEqual(data, Data("N9099B-Q1L", "1.000"));
        }
    }
}
