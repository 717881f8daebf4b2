/*
 * Works out which UI languages a physical license key unlocks and exposes the current set through
 * the process-wide UISupportedLanguages.Instance. UILocalization names the feature, registers its
 * ids and creates a UILocalizationProperty together with a generic evaluator over it. The property
 * maps an essential-framework license to a fixed list of languages and any other license to at
 * most one language chosen by its option code. Reading, resetting and updating the property's
 * value all act on the shared instance, so every UILocalizationProperty sees the same language
 * set.
 */
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.PhysicalLicenseInterfaces;
using Agilent.SA.LicenseCommonInterfaces;

namespace Agilent.SA.LogicalLicenses
{
    public class UILocalizationProperty : LogicalLicensePropertyBase<UISupportedLanguages>
    {
        /// <summary>
        /// Languages granted by an essential-framework key, supplied by UILocalization and only
        /// read here.
        /// </summary>
        private readonly UISupportedLanguages.KnownLanguage[] EssentialFwSupportedLanguages;
        /// <summary>
        /// The base receives its own new English-only set, but Value below never returns that
        /// object.
        /// </summary>
        internal UILocalizationProperty(string logLicName, UISupportedLanguages.KnownLanguage[] essentialFwSupportedLanguages)
            : base(logLicName, new UISupportedLanguages(null, true))
        {
            EssentialFwSupportedLanguages = essentialFwSupportedLanguages;
        }

        /// <summary>
        /// Always the shared Instance, and the setter discards any assignment, so the base cannot
        /// swap in a different set object.
        /// </summary>
        public override UISupportedLanguages Value
        {
            get { return UISupportedLanguages.Instance; }
            protected set { }
        }

        /// <summary>
        /// The copy starts empty and takes exactly the entries of value, so a null value yields an
        /// empty set without English.
        /// </summary>
        public override UISupportedLanguages CopyValue(UISupportedLanguages value)
        {
            return new UISupportedLanguages(value);
        }

        /// <summary>
        /// Puts the shared set back to English only, for every user of Instance.
        /// </summary>
        protected override void ResetValue()
        {
            Value.Reset();
        }

        /// <summary>
        /// Union merge into the shared set, returning true only when other contributed a language
        /// not yet present.
        /// </summary>
        protected override bool UpdateValue(UISupportedLanguages other)
        {
            return Value.Update(other);
        }

        protected override UISupportedLanguages DetermineLicenseKeyValue(PhysicalLicenseKey licenseKey)
        {
            // Starts empty rather than English-only because doReset defaults to false, so a key
            // matching none of the cases below yields an empty set.
            UISupportedLanguages val = new UISupportedLanguages(null);
            IPhysicalLicenseInfo physLic = LicenseHandler.GetPhysicalLicenseInfo(licenseKey);
            string opt = physLic.FeatureData.UsesOption ? physLic.FeatureData.Option : string.Empty;
            // Checked first, so an essential-framework key gets its fixed list whatever its option
            // code; with the list from UILocalization the result, in enum order, is English,
            // Russian, French, Chinese, Korean, Japanese, Spanish.
            if (LogicalLicenseBase.IsEssentialFwLicense(physLic))
            {
                foreach (var lang in this.EssentialFwSupportedLanguages)
                {
                    if (!val.IsSupported(lang))
                    {
                        val.Add(lang);
                    }
                }
            }
            else if (opt.Equals("AB6"))
            {
                // Each option branch grants one language, and these literals equal the
                // LANGUAGE_*_OPTION_CODE constants of UILocalization; for example option "ABJ"
                // yields a set holding only Japanese. string.Equals is ordinal and case-sensitive,
                // so "abj" grants nothing.
                if (!val.IsSupported(UISupportedLanguages.KnownLanguage.Arabic))
                {
                    val.Add(UISupportedLanguages.KnownLanguage.Arabic);
                }
            }
            else if (opt.Equals("AB2"))
            {
                if (!val.IsSupported(UISupportedLanguages.KnownLanguage.Chinese))
                {
                    val.Add(UISupportedLanguages.KnownLanguage.Chinese);
                }
            }
            else if (opt.Equals("ABF"))
            {
                if (!val.IsSupported(UISupportedLanguages.KnownLanguage.French))
                {
                    val.Add(UISupportedLanguages.KnownLanguage.French);
                }
            }
            else if (opt.Equals("ABD"))
            {
                if (!val.IsSupported(UISupportedLanguages.KnownLanguage.German))
                {
                    val.Add(UISupportedLanguages.KnownLanguage.German);
                }
            }
            else if (opt.Equals("ABJ"))
            {
                if (!val.IsSupported(UISupportedLanguages.KnownLanguage.Japanese))
                {
                    val.Add(UISupportedLanguages.KnownLanguage.Japanese);
                }
            }
            else if (opt.Equals("AB1"))
            {
                if (!val.IsSupported(UISupportedLanguages.KnownLanguage.Korean))
                {
                    val.Add(UISupportedLanguages.KnownLanguage.Korean);
                }
            }
            else if (opt.Equals("AKZ"))
            {
                if (!val.IsSupported(UISupportedLanguages.KnownLanguage.Portuguese))
                {
                    val.Add(UISupportedLanguages.KnownLanguage.Portuguese);
                }
            }
            else if (opt.Equals("AKT"))
            {
                if (!val.IsSupported(UISupportedLanguages.KnownLanguage.Russian))
                {
                    val.Add(UISupportedLanguages.KnownLanguage.Russian);
                }
            }
            else if (opt.Equals("ABE"))
            {
                if (!val.IsSupported(UISupportedLanguages.KnownLanguage.Spanish))
                {
                    val.Add(UISupportedLanguages.KnownLanguage.Spanish);
                }
            }

            return val;
        }
    }

    public class UILocalization : LogicalLicenseBase
    {
        /// <summary>
        /// Order here does not matter because the set sorts by enum value; German, Portuguese and
        /// Arabic are absent, so an essential-framework key never grants them.
        /// </summary>
        private static readonly UISupportedLanguages.KnownLanguage[] EssentialFwSupportedLanguages = { UISupportedLanguages.KnownLanguage.English, UISupportedLanguages.KnownLanguage.Chinese, UISupportedLanguages.KnownLanguage.Spanish, UISupportedLanguages.KnownLanguage.French, UISupportedLanguages.KnownLanguage.Japanese, UISupportedLanguages.KnownLanguage.Russian, UISupportedLanguages.KnownLanguage.Korean };

        /// <summary>
        /// Codes matched by UILocalizationProperty.DetermineLicenseKeyValue, which compares against
        /// equal string literals rather than these constants.
        /// </summary>
        internal const string LANGUAGE_ARABIC_OPTION_CODE = "AB6";
        internal const string LANGUAGE_CHINESE_OPTION_CODE = "AB2";
        internal const string LANGUAGE_FRENCH_OPTION_CODE = "ABF";
        internal const string LANGUAGE_GERMAN_OPTION_CODE = "ABD";
        internal const string LANGUAGE_JAPANESE_OPTION_CODE = "ABJ";
        internal const string LANGUAGE_KOREAN_OPTION_CODE = "AB1";
        internal const string LANGUAGE_RUSSIAN_OPTION_CODE = "AKT";
        internal const string LANGUAGE_SPANISH_OPTION_CODE = "ABE";
        internal const string LANGUAGE_PORTUGUESE_OPTION_CODE = "AKZ";

        public UILocalization()
        {
            this.Feature = "UILocalization";
            this.DisplayFeature = this.Feature;

            this.AddId(LicenseSpecialGroupEnum.BaseLicense, true, null);
            this.AddEssentialFwModels('B');
        }

        protected override void CreatePropertyAndEvaluator(out ILogicalLicensePropertyBase property, out LogicalLicenseEvaluatorBase evaluator)
        {
            // The property is named after this class, and the evaluator wraps that same instance,
            // so both work on one property object.
            UILocalizationProperty prop = new UILocalizationProperty(this.GetType().Name, EssentialFwSupportedLanguages);
            property = prop;
            evaluator = new LogicalLicenseEvaluator<UISupportedLanguages, UILocalizationProperty>(prop);
        }
    }

    /// <summary>
    /// Passes its two strings to the base class and adds no behavior of its own.
    /// </summary>
    public class YAxisSVideo : SimpleHwLogicalLicenseNoDisplayTerm
    {
        public YAxisSVideo()
            : base("YAS", "YAxisScreenVideo")
        {
        }
    }

    /// <summary>
    /// Same pattern as YAxisSVideo, with its own two strings.
    /// </summary>
    public class YAxisVideo : SimpleHwLogicalLicenseNoDisplayTerm
    {
        public YAxisVideo()
            : base("YAV", "YAxisVideoOut")
        {
        }
    }
}
