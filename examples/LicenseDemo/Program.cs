/*
 * Lists the licenses of an instrument model as a console demo. Main registers the services the
 * license handler reads, using the model number from the command line. It then gives the handler a
 * licence server and the demo catalog. It prints the state of each physical license the catalog
 * defines, then initializes a set of logical licenses and prints their states.
 */
using System;
using Agilent.SA.InstInterfaces;
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.LogicalLicenses;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenses;
using Keysight.SA.InstConfInterfaces;
using LicenseServer;

namespace LicenseDemo
{
    /// <summary>
    /// The application's part: the licenses this instrument model knows.
    /// </summary>
    public class DemoLicenseFactory : PhysicalLicenseFactoryBase
    {
        protected override void PopulateLicenseList()
        {
            // The catalog names its features itself, so no predefined table filters them.
            PredefinedFilterEnabled = false;
            AddFeature(ModelNumber + "-P03", Version_1_000, "Preamplifier, 3.6 GHz");
            AddFeature(ModelNumber + "-TVT", Version_1_000, "TV trigger");
            AddFeature(ModelNumber + "-EXM", Version_1_000, "External mixing");
            AddFeature(ModelNumber + "-RF4", Version_1_000, "RF input 4");
            AddFeature(ModelNumber + "-503", Version_1_000, "Frequency range to 3.6 GHz");
            AddFeature(ModelNumber + "-T03", Version_1_000, "Tracking generator, 3 GHz");
            AddFeatureWithOptionCombos("N6141A-1", "EMC Emissions", Version_1_000, EnablesUiType.Full);
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            // A missing or blank model number ends the run with exit code 2 before any service is
            // registered.
            if (args.Length == 0 || string.IsNullOrWhiteSpace(args[0]))
            {
                Console.Error.WriteLine("Usage: LicenseDemo <model number>, for example: LicenseDemo N9099B");
                return 2;
            }

            // This is registered before the handler is used because the handler's GetModelNumber
            // reads the model number from this service.
            InstrumentServiceProvider.AddService<IxSAConfiguration>(new XsaConfiguration(args[0].Trim()));
            InstrumentServiceProvider.AddService<IApplicationFinder>(new ApplicationFinder());
            InstrumentServiceProvider.AddService<IMessageService>(new MessageService());
            InstrumentServiceProvider.AddService<ISAResourceManagerFactory>(new SAResourceManagerFactory());

            // The cast is needed because AddProvider and AddFactory belong to the handler class,
            // not to ILicenseHandler.
            var handler = (Agilent.SA.LicenseHandler.LicenseHandler)LicenseHandlerHelper.GetLicenseHandler();
            // The provider is added before the factory so that AddFactory can give each new
            // license a provider before it validates a license that is not active.
            handler.AddProvider(new RefusingLicenseServer());
            var factory = new DemoLicenseFactory();
            handler.AddFactory(factory);

            Console.WriteLine("Physical licenses of model {0}:", handler.GetModelNumber());
            // A key defined twice in the catalog is listed twice here, although the handler merges
            // both definitions into one license.
            foreach (IPhysicalLicenseCreationInfo info in factory.LicenseList)
            {
                Console.WriteLine("  " + handler.GetPhysicalLicenseInfo(info.Key).StateSummary);
            }

            Console.WriteLine("Logical licenses:");
            LogicalLicenseBase[] features = { new TvTrigger(), new RF4(), new ExternalMixing(), new Preamplifier(), new TrackingGenerator(), new FrequencyRange() };
            foreach (LogicalLicenseBase feature in features)
            {
                feature.Initialize();
                Console.WriteLine("  " + feature.StateSummary);
            }
            return 0;
        }
    }
}
