using System;
using Agilent.SA.InstInterfaces;
using Agilent.SA.LicenseHandlerInterfaces;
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
            AddFeatureWithOptionCombos("N9063A-1", "Analog demodulation", Version_1_000, EnablesUiType.Full);
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0 || string.IsNullOrWhiteSpace(args[0]))
            {
                Console.Error.WriteLine("Usage: LicenseDemo <model number>, for example: LicenseDemo N9099B");
                return 2;
            }

            InstrumentServiceProvider.AddService<IxSAConfiguration>(new XsaConfiguration(args[0].Trim()));

            var handler = (Agilent.SA.LicenseHandler.LicenseHandler)LicenseHandlerHelper.GetLicenseHandler();
            handler.AddProvider(new RefusingLicenseServer());
            var factory = new DemoLicenseFactory();
            handler.AddFactory(factory);

            Console.WriteLine("Physical licenses of model {0}:", handler.GetModelNumber());
            foreach (IPhysicalLicenseCreationInfo info in factory.LicenseList)
            {
                Console.WriteLine("  " + handler.GetPhysicalLicenseInfo(info.Key).StateSummary);
            }
            return 0;
        }
    }
}
