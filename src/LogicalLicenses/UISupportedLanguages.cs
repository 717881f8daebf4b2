/*
 * Keeps a set of UI languages, each tied to one fixed CultureInfo, and answers which culture names
 * the set allows. A static constructor fills three lookup tables linking enum members, culture
 * names and CultureInfo objects, then creates the shared Instance, which starts with English only.
 * Reset, Add and Update change a set while holding the lock on its sorted list, and Update only
 * ever adds. Lookups by culture name return en-US when the name is unknown or not enabled, and
 * CompareTo orders two sets by membership in enum declaration order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;

namespace Agilent.SA.LogicalLicenses
{
    public class UISupportedLanguages : IComparable, IComparable<UISupportedLanguages>
    {
        public const string CULTURE_NAME_ARABIC = "ar-SA";
        public const string CULTURE_NAME_ENGLISH = "en-US";
        public const string CULTURE_NAME_CHINESE = "zh-CN";
        public const string CULTURE_NAME_FRENCH = "fr-FR";
        public const string CULTURE_NAME_GERMAN = "de-DE";
        public const string CULTURE_NAME_JAPANESE = "ja-JP";
        public const string CULTURE_NAME_KOREAN = "ko-KR";
        public const string CULTURE_NAME_PORTUGUESE = "pt-BR";
        public const string CULTURE_NAME_RUSSIAN = "ru-RU";
        public const string CULTURE_NAME_SPANISH = "es-ES";

        public static readonly CultureInfo DefaultCulture = new CultureInfo(CULTURE_NAME_ENGLISH);

        /// <summary>
        /// Declaration order matters: the sorted list enumerates members in this order, and
        /// CompareTo gives English most weight, then Russian and so on down to Arabic. A new member
        /// also needs entries in all three static tables, or Add will throw KeyNotFoundException.
        /// </summary>
        internal enum KnownLanguage
        {
            English,
            Russian,
            French,
            Chinese,
            German,
            Korean,
            Japanese,
            Spanish,
            Portuguese,
            Arabic,
        }

        private static readonly SortedDictionary<KnownLanguage, string> KnownLanguageToCultureName = new SortedDictionary<KnownLanguage, string>();
        /// <summary>
        /// Keys are taken from each CultureInfo's Name rather than from the constants; two cultures
        /// with the same name would make Add throw and the type would fail to initialize.
        /// </summary>
        private static readonly SortedDictionary<string, KnownLanguage> CultureNameToKnownLanguage = new SortedDictionary<string, KnownLanguage>();
        private static readonly SortedDictionary<KnownLanguage, CultureInfo> CultureInfoTable = new SortedDictionary<KnownLanguage, CultureInfo>();
        /// <summary>
        /// Shared set returned by UILocalizationProperty.Value for every property instance.
        /// </summary>
        private static readonly UISupportedLanguages m_instance;
        public static UISupportedLanguages Instance
        {
            get { return m_instance; }
        }

        /// <summary>
        /// Static field initializers run before this body, so DefaultCulture already exists here,
        /// and the English entry in the tables is that same object.
        /// </summary>
        static UISupportedLanguages()
        {
            CultureInfoTable.Add(KnownLanguage.English, DefaultCulture);
            CultureInfoTable.Add(KnownLanguage.Arabic, new CultureInfo(CULTURE_NAME_ARABIC));
            CultureInfoTable.Add(KnownLanguage.Chinese, new CultureInfo(CULTURE_NAME_CHINESE));
            CultureInfoTable.Add(KnownLanguage.French, new CultureInfo(CULTURE_NAME_FRENCH));
            CultureInfoTable.Add(KnownLanguage.German, new CultureInfo(CULTURE_NAME_GERMAN));
            CultureInfoTable.Add(KnownLanguage.Japanese, new CultureInfo(CULTURE_NAME_JAPANESE));
            CultureInfoTable.Add(KnownLanguage.Korean, new CultureInfo(CULTURE_NAME_KOREAN));
            CultureInfoTable.Add(KnownLanguage.Portuguese, new CultureInfo(CULTURE_NAME_PORTUGUESE));
            CultureInfoTable.Add(KnownLanguage.Russian, new CultureInfo(CULTURE_NAME_RUSSIAN));
            CultureInfoTable.Add(KnownLanguage.Spanish, new CultureInfo(CULTURE_NAME_SPANISH));

            KnownLanguageToCultureName.Add(KnownLanguage.English, CultureInfoTable[KnownLanguage.English].Name);
            KnownLanguageToCultureName.Add(KnownLanguage.Arabic, CultureInfoTable[KnownLanguage.Arabic].Name);
            KnownLanguageToCultureName.Add(KnownLanguage.Chinese, CultureInfoTable[KnownLanguage.Chinese].Name);
            KnownLanguageToCultureName.Add(KnownLanguage.French, CultureInfoTable[KnownLanguage.French].Name);
            KnownLanguageToCultureName.Add(KnownLanguage.German, CultureInfoTable[KnownLanguage.German].Name);
            KnownLanguageToCultureName.Add(KnownLanguage.Japanese, CultureInfoTable[KnownLanguage.Japanese].Name);
            KnownLanguageToCultureName.Add(KnownLanguage.Korean, CultureInfoTable[KnownLanguage.Korean].Name);
            KnownLanguageToCultureName.Add(KnownLanguage.Portuguese, CultureInfoTable[KnownLanguage.Portuguese].Name);
            KnownLanguageToCultureName.Add(KnownLanguage.Russian, CultureInfoTable[KnownLanguage.Russian].Name);
            KnownLanguageToCultureName.Add(KnownLanguage.Spanish, CultureInfoTable[KnownLanguage.Spanish].Name);

            CultureNameToKnownLanguage.Add(CultureInfoTable[KnownLanguage.English].Name, KnownLanguage.English);
            CultureNameToKnownLanguage.Add(CultureInfoTable[KnownLanguage.Arabic].Name, KnownLanguage.Arabic);
            CultureNameToKnownLanguage.Add(CultureInfoTable[KnownLanguage.Chinese].Name, KnownLanguage.Chinese);
            CultureNameToKnownLanguage.Add(CultureInfoTable[KnownLanguage.French].Name, KnownLanguage.French);
            CultureNameToKnownLanguage.Add(CultureInfoTable[KnownLanguage.German].Name, KnownLanguage.German);
            CultureNameToKnownLanguage.Add(CultureInfoTable[KnownLanguage.Japanese].Name, KnownLanguage.Japanese);
            CultureNameToKnownLanguage.Add(CultureInfoTable[KnownLanguage.Korean].Name, KnownLanguage.Korean);
            CultureNameToKnownLanguage.Add(CultureInfoTable[KnownLanguage.Portuguese].Name, KnownLanguage.Portuguese);
            CultureNameToKnownLanguage.Add(CultureInfoTable[KnownLanguage.Russian].Name, KnownLanguage.Russian);
            CultureNameToKnownLanguage.Add(CultureInfoTable[KnownLanguage.Spanish].Name, KnownLanguage.Spanish);

            // Created only after all three tables are filled; the private constructor leaves it
            // holding English only.
            m_instance = new UISupportedLanguages();
        }

        /// <summary>
        /// Calls to this method are kept only in builds that define DEBUG.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private static void ValidateTables()
        {
            foreach (KnownLanguage lang in Enum.GetValues(typeof(KnownLanguage)))
            {
                if (KnownLanguageToCultureName.ContainsKey(lang))
                {
                    var name = KnownLanguageToCultureName[lang];
                    if (CultureNameToKnownLanguage.ContainsKey(name))
                    {
                        var langBack = CultureNameToKnownLanguage[name];
                    }
                }
            }
        }

        /// <summary>
        /// Also serves as the lock object for this instance. Every read and write of the set
        /// happens under this lock, except in CompareTo.
        /// </summary>
        private SortedList<KnownLanguage, CultureInfo> m_validCultures = new SortedList<KnownLanguage, CultureInfo>();

        private UISupportedLanguages()
        {
            this.Reset();
        }

        /// <summary>
        /// Without doReset the set starts empty, not English-only: new(null) is empty, new(null,
        /// true) is English alone, and new(x) is an exact copy of x.
        /// </summary>
        internal UISupportedLanguages(UISupportedLanguages other, bool doReset = false)
        {
            if (doReset)
            {
                this.Reset();
            }
            if (other != null)
            {
                // Holding other's lock keeps other from changing while Update enumerates it, since
                // Update locks only this set.
                lock (other.m_validCultures)
                {
                    this.Update(other);
                }
            }
        }

        /// <summary>
        /// Clearing and re-adding happen under one lock, so no reader sees the empty set in
        /// between.
        /// </summary>
        internal void Reset()
        {
            lock (this.m_validCultures)
            {
                this.m_validCultures.Clear();
                this.m_validCultures.Add(KnownLanguage.English, DefaultCulture);
            }
        }

        /// <summary>
        /// Adding a language already present does nothing, so callers need not check first.
        /// </summary>
        internal void Add(KnownLanguage lang)
        {
            lock (this.m_validCultures)
            {
                if (!this.m_validCultures.ContainsKey(lang))
                {
                    this.m_validCultures.Add(lang, CultureInfoTable[lang]);
                }
            }
        }

        /// <summary>
        /// Names come out in enum order, so a set of English and Japanese gives "en-US", "ja-JP";
        /// each call builds a new array.
        /// </summary>
        public string[] SupportedCultureNames
        {
            get
            {
                lock (m_validCultures)
                {
                    List<string> ret = new List<string>();
                    foreach (CultureInfo ci in this.m_validCultures.Values)
                    {
                        ret.Add(ci.Name);
                    }
                    return ret.ToArray();
                }
            }
        }

        /// <summary>
        /// Returns a fresh array, so callers cannot change the set through it, though the
        /// CultureInfo objects are the shared table entries.
        /// </summary>
        public CultureInfo[] SuportedCultures
        {
            get
            {
                lock (m_validCultures)
                {
                    return new List<CultureInfo>(this.m_validCultures.Values).ToArray();
                }
            }
        }

        internal bool IsSupported(KnownLanguage value)
        {
            lock (m_validCultures)
            {
                return this.m_validCultures.ContainsKey(value);
            }
        }

        /// <summary>
        /// Unknown names return false before the lock is taken; the name must match a table key as
        /// stored, e.g. "en-US", and a null name throws from ContainsKey.
        /// </summary>
        public bool IsSupported(string value)
        {
            if (!CultureNameToKnownLanguage.ContainsKey(value))
            {
                return false;
            }
            lock (m_validCultures)
            {
                return this.m_validCultures.ContainsKey(CultureNameToKnownLanguage[value]);
            }
        }

        /// <summary>
        /// Falls back to DefaultCulture both for unknown names and for known languages missing from
        /// this set, so "de-DE" on a set without German gives en-US; the fallback is returned even
        /// when the set itself lacks English.
        /// </summary>
        public CultureInfo GetCulture(string cultureName)
        {
            if (!CultureNameToKnownLanguage.ContainsKey(cultureName))
            {
                return DefaultCulture;
            }
            lock (this.m_validCultures)
            {
                if (this.m_validCultures.ContainsKey(CultureNameToKnownLanguage[cultureName]))
                {
                    return this.m_validCultures[CultureNameToKnownLanguage[cultureName]];
                }
            }
            return DefaultCulture;
        }

        /// <summary>
        /// Lists enum member names, not culture names, e.g. "English,Chinese".
        /// </summary>
        public override string ToString()
        {
            var val = new StringBuilder();
            lock (this.m_validCultures)
            {
                foreach (var key in this.m_validCultures.Keys)
                {
                    if (val.Length > 0)
                    {
                        val.Append(",");
                    }
                    val.Append(key.ToString());
                }
            }
            return val.ToString();
        }

        /// <summary>
        /// Adds each language of other that this set lacks and never removes any. Returns true only
        /// if something was added: English alone updated with English and French gains French and
        /// returns true, and repeating the call returns false. Other's list is read without taking
        /// other's lock.
        /// </summary>
        public bool Update(UISupportedLanguages other)
        {
            var ret = false;
            lock (this.m_validCultures)
            {
                foreach (var otherEntry in other.m_validCultures)
                {
                    if (!this.m_validCultures.ContainsKey(otherEntry.Key))
                    {
                        this.m_validCultures.Add(otherEntry.Key, otherEntry.Value);
                        ret = true;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Null or an object of another type makes this set compare greater, returning 1.
        /// </summary>
        public int CompareTo(Object obj)
        {
            if (obj == null)
            {
                return 1;
            }
            UISupportedLanguages other = obj as UISupportedLanguages;

            if (other == null)
            {
                return 1;
            }

            return CompareTo(other);
        }

        /// <summary>
        /// The first language in enum order held by only one of the two sets decides, and the set
        /// holding it is greater because true compares above false. For English and French against
        /// English and Russian, English ties, Russian is only in other, giving -1. Equal sets give
        /// 0, and a null other throws.
        /// </summary>
        public int CompareTo(UISupportedLanguages other)
        {
            int ret = 0;
            foreach (KnownLanguage lang in Enum.GetValues(typeof(KnownLanguage)))
            {
                var thisHasValue = this.m_validCultures.ContainsKey(lang);
                var otherHasValue = other.m_validCultures.ContainsKey(lang);
                ret = thisHasValue.CompareTo(otherHasValue);
                if (ret != 0)
                {
                    break;
                }
            }
            return ret;
        }
    }
}
