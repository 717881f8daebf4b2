using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Agilent.SA.InstInterfaces;
using Keysight.SA.InstConfInterfaces;

namespace Agilent.SA.PhysicalLicenseInterfaces
{
    /// <summary>
    /// How license features are named on the running instrument model: the application prefixes
    /// (such as "N" in "N9060A"), the standard option suffixes, the generation letters and the
    /// HW-access codes. The model number is read on every call from the IxSAConfiguration service;
    /// a missing service or an unlisted model gets the X-Series defaults.
    /// </summary>
    public static class PhysLicNamingConventions
    {
        #region Nested types

        /// <summary>
        /// A generation letter of a feature, with the UI it enables and the OS it needs.
        /// </summary>
        public sealed class GenerationEntry
        {
            public GenerationEntry(string generation, EnablesUiType enablesUI = EnablesUiType.None, PhysicalLicenseOS requiredOS = PhysicalLicenseOS.All)
            {
                Generation = generation ?? string.Empty;
                EnablesUI = enablesUI;
                RequiredOS = requiredOS;
            }

            public string Generation { get; private set; }

            public EnablesUiType EnablesUI { get; private set; }

            public PhysicalLicenseOS RequiredOS { get; private set; }

            public override string ToString()
            {
                return Generation;
            }
        }

        /// <summary>
        /// A standard option suffix, such as "FP" in "N9060A-2FP", and the text it adds to the
        /// description. An empty suffix stands for the option without suffix.
        /// </summary>
        public sealed class StdOptionSuffixEntry
        {
            public StdOptionSuffixEntry(string suffix, string description)
            {
                Suffix = suffix ?? string.Empty;
                Description = description ?? string.Empty;
            }

            public string Suffix { get; private set; }

            public string Description { get; private set; }

            public override string ToString()
            {
                return Suffix;
            }
        }

        /// <summary>
        /// A HW-access code, such as "EM" in "N9068EM0E-1", and the access it allows. An empty
        /// code stands for features named without one.
        /// </summary>
        public sealed class HwAccessAllowedEntry
        {
            public HwAccessAllowedEntry(string key, HwAccessAllowedType allowed)
            {
                Key = key ?? string.Empty;
                Allowed = allowed;
            }

            public string Key { get; private set; }

            public HwAccessAllowedType Allowed { get; private set; }

            public override string ToString()
            {
                return Key;
            }
        }

        /// <summary>
        /// The naming of a group of models. The first prefix is the model's default prefix.
        /// </summary>
        private sealed class ModelNaming
        {
            public ModelNaming(string[] models, string[] prefixes, StdOptionSuffixEntry[] suffixes, HwAccessAllowedEntry[] hwAccess)
            {
                Models = models;
                Prefixes = Array.AsReadOnly(prefixes);
                Suffixes = Array.AsReadOnly(suffixes);
                HwAccess = Array.AsReadOnly(hwAccess);
            }

            public string[] Models { get; private set; }
            public ReadOnlyCollection<string> Prefixes { get; private set; }
            public ReadOnlyCollection<StdOptionSuffixEntry> Suffixes { get; private set; }
            public ReadOnlyCollection<HwAccessAllowedEntry> HwAccess { get; private set; }
        }

        #endregion

        #region Tables

        /// <summary>
        /// X-Series options: none, "FP" (the one prerequisites track) and "TP" (transportable),
        /// which names the same license group as "FP".
        /// </summary>
        private static readonly StdOptionSuffixEntry[] XSeriesSuffixes =
        {
            new StdOptionSuffixEntry(string.Empty, string.Empty),
            new StdOptionSuffixEntry("FP", string.Empty),
            new StdOptionSuffixEntry("TP", " (Transportable)"),
        };

        /// <summary>
        /// VXT options: none, "V", and "VXT", which names the same license group as "V".
        /// </summary>
        private static readonly StdOptionSuffixEntry[] VxtSuffixes =
        {
            new StdOptionSuffixEntry(string.Empty, string.Empty),
            new StdOptionSuffixEntry("V", string.Empty),
            new StdOptionSuffixEntry("VXT", " (VXT)"),
        };

        /// <summary>
        /// Instruments: features without a code, and "EM" for the instrument's own hardware.
        /// </summary>
        private static readonly HwAccessAllowedEntry[] InstrumentHwAccess =
        {
            new HwAccessAllowedEntry(string.Empty, HwAccessAllowedType.None),
            new HwAccessAllowedEntry("EM", HwAccessAllowedType.Embedded),
        };

        /// <summary>
        /// A PC install: features without a code, and "H" for hardware connected to the host.
        /// </summary>
        private static readonly HwAccessAllowedEntry[] HostHwAccess =
        {
            new HwAccessAllowedEntry(string.Empty, HwAccessAllowedType.None),
            new HwAccessAllowedEntry("H", HwAccessAllowedType.Host),
        };

        /// <summary>
        /// Models with their own prefix or suffixes. "N" is the X-Series prefix and stays usable
        /// after a model's own prefix.
        /// </summary>
        private static readonly ModelNaming[] ModelTable =
        {
            // M90XA: "M" prefix, essential firmware M9391A.
            new ModelNaming(new[] { "M90XA" }, new[] { "M", "N" }, XSeriesSuffixes, InstrumentHwAccess),
            // UXM: "T" prefix, essential firmware T7515A.
            new ModelNaming(new[] { "E7515A", "E7515B" }, new[] { "T", "N" }, XSeriesSuffixes, InstrumentHwAccess),
            // UXA: "U" prefix, essential firmware U9060A.
            new ModelNaming(new[] { "N9040B", "N9041B" }, new[] { "U", "N" }, XSeriesSuffixes, InstrumentHwAccess),
            // PXA: "V" prefix, essential firmware V9060A / V9060B.
            new ModelNaming(new[] { "N9030A", "N9030B" }, new[] { "V", "N" }, XSeriesSuffixes, InstrumentHwAccess),
            // VXT: standard option "V", spelled "VXT" too.
            new ModelNaming(new[] { "M9420A", "M9421A" }, new[] { "N" }, VxtSuffixes, InstrumentHwAccess),
            // Installed on a PC rather than an instrument.
            new ModelNaming(new[] { "PCSERNO" }, new[] { "N" }, XSeriesSuffixes, HostHwAccess),
        };

        /// <summary>
        /// Every other model, and no model at all.
        /// </summary>
        private static readonly ModelNaming DefaultNaming =
            new ModelNaming(new string[0], new[] { "N" }, XSeriesSuffixes, InstrumentHwAccess);

        private static readonly ReadOnlyCollection<string> StandardBaseGenerations = Array.AsReadOnly(new[] { "A", "B", "C" });

        private static readonly ReadOnlyCollection<string> PreEndOfSupportGenerations = Array.AsReadOnly(new[] { "R" });

        private static readonly ReadOnlyCollection<string> EndOfSupportGenerations = Array.AsReadOnly(new[] { "D", "E" });

        private static readonly ReadOnlyCollection<GenerationEntry> GenerationABCEntries = Array.AsReadOnly(new[]
        {
            new GenerationEntry("A"),
            new GenerationEntry("B"),
            new GenerationEntry("C"),
        });

        private static readonly ReadOnlyCollection<GenerationEntry> GenerationDEEntries = Array.AsReadOnly(new[]
        {
            new GenerationEntry("D"),
            new GenerationEntry("E"),
        });

        #endregion

        #region Model-dependent naming

        /// <summary>
        /// The application prefixes of the running model, preferred first, for example
        /// { "U", "N" } on a UXA and { "N" } on most X-Series models.
        /// </summary>
        public static IEnumerable<string> ModelApplicationPrefixList
        {
            get { return CurrentNaming.Prefixes; }
        }

        /// <summary>
        /// The running model's own prefix, for example "M" on M90XA and "N" on N9099B.
        /// </summary>
        public static string ModelDefaultPrefix
        {
            get { return CurrentNaming.Prefixes[0]; }
        }

        /// <summary>
        /// The standard option suffixes of the running model. The first non-empty suffix is the
        /// standard spelling the others are rewritten to ("FP", or "V" on VXT).
        /// </summary>
        public static IEnumerable<StdOptionSuffixEntry> StdSuffixList
        {
            get { return CurrentNaming.Suffixes; }
        }

        /// <summary>
        /// The HW-access codes the running model uses. A code that starts another must come after
        /// it, since the first code a feature starts with is taken.
        /// </summary>
        public static IEnumerable<HwAccessAllowedEntry> ModelHwAccessAllowedList
        {
            get { return CurrentNaming.HwAccess; }
        }

        /// <summary>
        /// True when the running model uses the application prefix, ignoring case.
        /// </summary>
        public static bool ModelUsesPrefix(string prefix)
        {
            if (string.IsNullOrEmpty(prefix))
            {
                return false;
            }
            foreach (string modelPrefix in CurrentNaming.Prefixes)
            {
                if (string.Equals(modelPrefix, prefix, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the running model uses the HW-access code, ignoring case; "" is the code of
        /// features named without one.
        /// </summary>
        public static bool ModelUsesHwAccessCode(string hwAccessType)
        {
            return FindHwAccessEntry(hwAccessType) != null;
        }

        /// <summary>
        /// The access a HW-access code allows on the running model, for example Embedded for "EM"
        /// on an instrument; None for no code or a code the model does not use.
        /// </summary>
        public static HwAccessAllowedType GetHwAccessAllowed(string hwAccessType)
        {
            var entry = FindHwAccessEntry(hwAccessType);
            return entry == null ? HwAccessAllowedType.None : entry.Allowed;
        }

        #endregion

        #region Generations

        /// <summary>
        /// The generations of the standard base licenses: A, B, C.
        /// </summary>
        public static IEnumerable<string> StandardBaseGenerationList
        {
            get { return StandardBaseGenerations; }
        }

        /// <summary>
        /// The generation of the tiered licenses from before end-of-support dating: R.
        /// </summary>
        public static IEnumerable<string> PreEndOfSupportGenerationList
        {
            get { return PreEndOfSupportGenerations; }
        }

        /// <summary>
        /// The generations whose license version is an end-of-support date: D, E. Software
        /// licenses of these generations can carry a support contract.
        /// </summary>
        public static IEnumerable<string> UsesEndOfSupportGenerationList
        {
            get { return EndOfSupportGenerations; }
        }

        /// <summary>
        /// The standard A, B, C generation set of multi-tier features.
        /// </summary>
        public static IEnumerable<GenerationEntry> GenerationABCSet
        {
            get { return GenerationABCEntries; }
        }

        /// <summary>
        /// The standard D, E generation set of end-of-support dated features.
        /// </summary>
        public static IEnumerable<GenerationEntry> GenerationStdDESet
        {
            get { return GenerationDEEntries; }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// The naming of the running model, looked up by its number on every call.
        /// </summary>
        private static ModelNaming CurrentNaming
        {
            get
            {
                var config = InstrumentServiceProvider.GetService<IxSAConfiguration>();
                string model = (config == null) ? null : config.ModelNumber;
                if (!string.IsNullOrWhiteSpace(model))
                {
                    model = model.Trim();
                    foreach (var naming in ModelTable)
                    {
                        foreach (string listed in naming.Models)
                        {
                            if (string.Equals(listed, model, StringComparison.OrdinalIgnoreCase))
                            {
                                return naming;
                            }
                        }
                    }
                }
                return DefaultNaming;
            }
        }

        private static HwAccessAllowedEntry FindHwAccessEntry(string hwAccessType)
        {
            string code = hwAccessType ?? string.Empty;
            foreach (var entry in CurrentNaming.HwAccess)
            {
                if (string.Equals(entry.Key, code, StringComparison.OrdinalIgnoreCase))
                {
                    return entry;
                }
            }
            return null;
        }

        #endregion
    }
}
