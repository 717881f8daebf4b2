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

            IPhysLicFeatureTemplateData hwOption = features.FindFeature("N9099B-P03");
            Assert.IsType<PhysicalLicenseHwOptIdentifier>(hwOption);
            Assert.Equal("P03", hwOption.LicenseGroupId);
            Assert.Equal("P03", hwOption.ResolveFields("N9099B-P03").Option);

            IPhysLicFeatureTemplateData application = features.FindFeature("N9068A-2FP");
            Assert.IsType<PhysicalLicenseAppIdentifier>(application);
            IPhysLicFeatureResolvedData fields = application.ResolveFields("N9068A-2FP");
            Assert.Equal("N", fields.Prefix);
            Assert.Equal("9068", fields.BaseId);
            Assert.Equal("A", fields.Generation);
            Assert.Equal("2", fields.Tier);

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
            license.Validate();
            Assert.Equal(PhysicalLicenseState.NotLicensed, license.State);
            Assert.False(TestHost.Handler.IsLicenseInstalled(license));
            Assert.False(TestHost.Handler.IsLicenseInstalled("PFR", GroupByEnum.LicenseGroupId));
            Assert.Contains("State=NotLicensed", license.StateSummary);
        }
    }
}
