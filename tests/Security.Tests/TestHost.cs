using System;
using System.Linq;
using System.Reflection;
using Agilent.SA.InstInterfaces;
using Agilent.SA.LicenseCommonInterfaces;
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenses;
using Agilent.SA.Utils;
using Keysight.SA.InstConfInterfaces;
using LicenseServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// The application's part, as the example does it: the host stand-ins on model N9099B and the
    /// refusing licence server, handed to the one license handler of the process.
    /// </summary>
    internal static class TestHost
    {
        public const string Model = "N9099B";

        public static readonly Agilent.SA.LicenseHandler.LicenseHandler Handler;
        public static readonly MessageService Messages = new MessageService();

        static TestHost()
        {
            InstrumentServiceProvider.AddService<IxSAConfiguration>(new XsaConfiguration(Model));
            InstrumentServiceProvider.AddService<IApplicationFinder>(new ApplicationFinder());
            InstrumentServiceProvider.AddService<IMessageService>(Messages);
            InstrumentServiceProvider.AddService<ISAResourceManagerFactory>(new SAResourceManagerFactory());
            // Termination warnings come at once, not over 15 seconds.
            foreach (string warning in new[] { "First", "Second", "Final" })
            {
                XsaConfigUtil.AppSettings["LicensingService." + warning + "TerminationWarningTime"] = "0";
            }
            Handler = (Agilent.SA.LicenseHandler.LicenseHandler)LicenseHandlerHelper.GetLicenseHandler();
            Handler.AddProvider(new RefusingLicenseServer());
        }

        /// <summary>
        /// Hands the handler a catalog of the test's own and returns its license of the feature.
        /// </summary>
        public static PhysicalLicenseBase AddFactory(Action<TestFactory> populate, string feature, string version = "1.000")
        {
            Handler.AddFactory(TestFactory.Create(populate));
            return (PhysicalLicenseBase)Handler.GetPhysicalLicenseInfo(new PhysicalLicenseKey(feature, version));
        }

        /// <summary>
        /// Stands for the application's predefined table, which it registers through
        /// FeatureToFeatureData.AddFeatures behind that call's check of the caller: registers each
        /// identifier under its ID through the table's private AddFeature, then hands the handler a
        /// catalog of those features and returns its licenses of them.
        /// </summary>
        public static PhysicalLicenseBase[] AddPredefined(params PhysicalLicenseIdentifierBase[] identifiers)
        {
            MethodInfo addFeature = typeof(FeatureToFeatureData).GetMethod("AddFeature", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (PhysicalLicenseIdentifierBase identifier in identifiers)
            {
                addFeature.Invoke(FeatureToFeatureData.Instance, new object[] { identifier.ID, identifier });
            }
            Handler.AddFactory(TestFactory.Create(f => Array.ForEach(identifiers, identifier => f.Feature(identifier.ID))));
            return identifiers.Select(identifier => (PhysicalLicenseBase)Handler.GetPhysicalLicenseInfo(
                new PhysicalLicenseKey(identifier.ID, "1.000"))).ToArray();
        }

        /// <summary>
        /// AddPredefined for HW options of the model in a special license group.
        /// </summary>
        public static PhysicalLicenseBase[] AddPredefinedOptions(LicenseSpecialGroupEnum group, params string[] options)
        {
            return AddPredefined(options.Select(option => new PhysicalLicenseHwOptIdentifier(Model + "-" + option, Model, option, group)).ToArray());
        }
    }

    /// <summary>
    /// A catalog of the test's own, filled by the given action.
    /// </summary>
    internal class TestFactory : PhysicalLicenseFactoryBase
    {
        private static Action<TestFactory> _populate;

        private TestFactory()
        {
        }

        public static TestFactory Create(Action<TestFactory> populate)
        {
            _populate = populate;
            return new TestFactory();
        }

        public static string Model
        {
            get { return ModelNumber; }
        }

        protected override void PopulateLicenseList()
        {
            _populate(this);
        }

        public void Feature(string feature, string description = "Test option", EnablesUiType enablesUI = EnablesUiType.None)
        {
            AddFeature(feature, Version_1_000, description, enablesUI);
        }
    }
}
